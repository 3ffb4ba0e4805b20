/*
 * Performs a timed melee hit. Act starts an attack only when none is running and endurance covers
 * the cost, firing the animation trigger and recording a start time; Update then applies the hit
 * once attackDelay has passed and clears the timer after animationDuration. The hit damages
 * opposing animals in the trigger, and for the player also pays money and mission progress on
 * kills, lets eat and grab abilities check the body, and shows the enemy's health bar for three
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using eslrqLhtkPv4284Nm5090X2391;

public class AttackAbility : ActiveAbility
{
    public float damage = 10;
    public float[] perLevelDamage;
    public float damageMultiplier = 1;
    public float animationDuration = 0.3f;
    public float attackDelay = 0.1f;
    public bool singeAnimalPerAttack = true;
    public PlayerTriggerCollider trigger;
    public StatBar enemyHealthBar;
    [HideInInspector] public Coroutine showEnemiesHealthCoroutine;
    public float enduranceCost = 5;
    MoveAbility moveAbility;
    Endurance endurance;
    EatAbility eatAbility;
    GrabAbility grabAbility;

    private float attackStartTimer = -1;
    private bool attacked = false;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        // The ability registers itself as its own activator.
        AddActivator(this);
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        moveAbility = GetAbility<MoveAbility>();
        endurance = GetAbility<Endurance>();
        eatAbility = GetAbility<EatAbility>();
        grabAbility = GetAbility<GrabAbility>();

        // For the player outside the menu, the enemy bar starts hidden until a hit shows it.
        if(playerAbility && !inMenu)
            enemyHealthBar.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        if(inMenu)
            return;
        // While no display coroutine is running, the bar is kept hidden every frame.
        if (playerAbility && showEnemiesHealthCoroutine == null)
            enemyHealthBar.gameObject.SetActive(false);

        // A timer of -1 means idle. Example: Act at time 10 with delay 0.1 and duration 0.3 lands
        // the hit on the first frame at or after 10.1 and resets the timer on the first frame at
        // or after 10.3, so the next Act can start an attack.
        if (attackStartTimer >= 0 && attackStartTimer + attackDelay <= Time.time) {
            if (!attacked)
            {
                ActAttack();
                attacked = true;
            }
            if (attackStartTimer + animationDuration <= Time.time)
            {
                attackStartTimer = -1;
            }
        }
    }

    /// <summary>
    /// Without an Endurance ability attacks are unlimited; otherwise the current value must be at
    /// least enduranceCost.
    /// </summary>
    bool CheckEndurance()
    {
        if (endurance != null)
        {
            if (endurance.Value >= enduranceCost)
                return true;
            return false;
        }
        else return true;
    }

    public override void Act()
    {
        base.Act();
        // The exact comparison with -1 holds because the timer is only ever set to -1 or to
        // Time.time.
        if (attackStartTimer == -1 && CheckEndurance())
        {
            base.Act();
            attackStartTimer = Time.time;
            attacked = false;    
            animal.animator.SetTrigger("attack");

            if (endurance != null)
                endurance.Change(-enduranceCost);
        }
        // The movement delay grows by animationDuration on every call, including calls that start
        // no attack.
        moveAbility.delay += animationDuration;
    }

    private void ActAttack()
    {
        // Null entries in the trigger's list are skipped.
        foreach (GameObject i in trigger.collidedObjects)
        {
            if (i != null)
            {
                Animal otherAnimal = i.GetComponent<Animal>();
                if (otherAnimal != null && animal.side != otherAnimal.side)
                {
                    Health health = otherAnimal.GetAbility<Health>();
                    // Animals at zero health are not hit again, so a kill is counted once.
                    if (health != null && health.Value > 0)
                    {
                        // The returned flag is true when this hit killed the target; money,
                        // missions and food tagging happen only for the player.
                        bool dead = health.ApplyDamage(damage * damageMultiplier, true, true);
                        if (dead && playerAbility) //animal is dead
                        {
                            if (otherAnimal.side == Animal.Side.Neutral)
                            {
                                GameManager.Instance.AddMoney(9);
                                Mission.Progress(TaskType.KillPeacefulAnimal, 1);
                            }                                
                            else if (otherAnimal.side == Animal.Side.Enemie)
                            {
                                if (otherAnimal.GetAbility<BossAbility>() != null)
                                {
                                    GameManager.Instance.AddMoney(49);
                                    Mission.Progress(TaskType.KillPredator, 1);
                                    Mission.Progress(TaskType.KillBoss, 1);
                                }
                                else
                                {
                                    GameManager.Instance.AddMoney(16);
                                    Mission.Progress(TaskType.KillPredator, 1);
                                }
                            }

                            // Only a neutral attacker retags the body as food, or specialFood when
                            // a child Food is marked special, before the eat and grab checks run.
                            if (animal.side == Animal.Side.Neutral) {
                                Food food = otherAnimal.GetComponentInChildren<Food>();
                                otherAnimal.gameObject.tag = (food && food.isSpecial) ? "specialFood" : "food";
                            }
                            
                            if (eatAbility)
                                eatAbility.CheckItem(otherAnimal.gameObject);
                            if (grabAbility)
                                grabAbility.CheckItem(otherAnimal.gameObject);
                        }
                        // Targets with infinite maximum health are left out of the bar.
                        if (playerAbility && health.maxValue != float.PositiveInfinity)
                            ShowEnemyHealth(health.Value / health.maxValue);
                    }
                    // The loop stops after the first animal of another side, whether or not it
                    // took damage.
                    if (singeAnimalPerAttack)
                        break;
                }
            }
        }
    }

    public void ShowEnemyHealth(float value)
    {
        enemyHealthBar.fillAmount = value;
        // Restarting the coroutine resets the three-second display window on each hit.
        if (showEnemiesHealthCoroutine != null)
            StopCoroutine(showEnemiesHealthCoroutine);
        showEnemiesHealthCoroutine = StartCoroutine(ShowEnemiesHealthCoroutine());
    }

    IEnumerator ShowEnemiesHealthCoroutine()
    {
        enemyHealthBar.gameObject.SetActive(true);
        float t = Time.time + 3;
        while (t > Time.time)
            yield return null;
        enemyHealthBar.gameObject.SetActive(false);
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // perLevelDamage needs an entry for every level the player can reach.
        if(playerAbility)
            damage = perLevelDamage[level];
    }
}
