/*
 * Turns a creature into a follower of one chosen animal, set through SetAlly after AbilityStart
 * has cached the sibling abilities. While following, each Act either fights enemies gathered by
 * the trigger collider through CheckItem and UncheckItem, or, when none are listed, scans a sphere
 * around itself to pick a path target. The enemies list is shared between those trigger callbacks
 * and Act. MakeThisAllyNeutral undoes the bond and switches this ability off.
 */
using System.Collections.Generic;
using UnityEngine;


public class AllyAbility : PassiveAbility
{
    public PlayerTriggerCollider triggerCollider;
    public bool isAlly;
    public float maxPlayerDistance = 30;
    public bool iFuckedWithYou;

    public float allyDefenseRadius;
    public LayerMask allyDefenseMask;

    /// <summary>
    /// Switched off by this ability in AbilityStart, so an ally-capable creature does not attack on
    /// its own.
    /// </summary>
    protected AgressiveAbility agressiveAbility;
    PathFindAbility pathFindAbility;
    PeacefulAbility peacefulAbility;
    AttackAbility attackAbility;

    Animal ally;
    /// <summary>
    /// Filled by CheckItem with activated aggressive animals seen by the trigger, and emptied by
    /// UncheckItem, by death or by straying too far from the ally.
    /// </summary>
    List<AgressiveAbility> enemies;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        enemies = new List<AgressiveAbility>();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        agressiveAbility = GetAbility<AgressiveAbility>();
        if (agressiveAbility != null)
            agressiveAbility.AddDeactivator(this);

        pathFindAbility = GetAbility<PathFindAbility>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        attackAbility = GetAbility<AttackAbility>();
    }

    /// <summary>
    /// Lets callers fetch the sibling abilities early, before SetAlly or MakeThisAllyNeutral reach
    /// for them.
    /// </summary>
    public void ForceStart()
    {
        AbilityStart();
    }

    public void MakeThisAllyNeutral()
    {
        peacefulAbility.AddDeactivator(this);
        isAlly = false;
        ally = null;
        pathFindAbility.target = null;
        // The ability deactivates itself, so Act stops running until that deactivator is lifted.
        AddDeactivator(this);
    }

    public override void Act()
    {
        base.Act();
        if (!isAlly)
            return;

        if (enemies.Count > 0)
        {
            float distance = Vector3.Distance(ally.transform.position,transform.position);
            // Beyond maxPlayerDistance (30 by default) the fight is dropped entirely, and the next
            // Act goes back to scanning and following.
            if (distance > maxPlayerDistance)
            {
                enemies.Clear();
                return;
            }

            for (int i = 0; i < enemies.Count; i++)
            {
                // Removing while walking forward shifts later items down, so i is stepped back to
                // look at the item that moved into slot i.
                if (enemies[i].GetAbility<Health>().Value == 0)
                {
                    enemies.RemoveAt(i);
                    i--;
                }
            }

            attackAbility.Act();
        }
        else
        {
            bool wasCloser = false;
            // The sweep reaches allyDefenseRadius in every direction from the body. If several
            // hits are aggressive, the last one in the array becomes the target.
            RaycastHit[] raycasts = Physics.SphereCastAll(animal.transform.position, allyDefenseRadius, Vector3.up, allyDefenseRadius, allyDefenseMask);
            for (int i = 0; i < raycasts.Length; i++)
            {
                RaycastHit hit = raycasts[i];
                Animal animal = hit.collider.GetComponent<Animal>();
                if (animal != null)
                {
                    var agressive = animal.GetAbility<AgressiveAbility>();
                    if (agressive != null && agressive.activated)
                    {
                        pathFindAbility.target = animal.transform;
                    }
                    else if (animal == ally)
                    {
                        wasCloser = true;
                    }
                }
            }

            // An aggressive target chosen above holds only when the ally was also hit; otherwise
            // this line points the path back at the ally.
            if (!wasCloser && ally)
                pathFindAbility.target = ally.transform;
        }
    }

    public override bool CheckItem(GameObject item)
    {
        var otherAnimal = item.GetComponent<Animal>();
        if (otherAnimal != null)
        {
            var agressive = otherAnimal.GetAbility<AgressiveAbility>();
            if (agressive != null && agressive.activated)
            {
                enemies.Add(agressive);
            }
        }

        return base.CheckItem(item);
    }

    public override void UncheckItem(GameObject item)
    {
        var otherAnimal = item.GetComponent<Animal>();
        if (otherAnimal != null)
        {
            var agressive = otherAnimal.GetAbility<AgressiveAbility>();
            if (agressive != null)
            {
                enemies.Remove(agressive);
            }
        }

        base.UncheckItem(item);
    }

    public void SetAlly(Animal animal)
    {
        // Takes the creature out of the bot manager's list, marks it as an Ally side and registers
        // this ability with the trigger so enemies start being collected.
        BotManager.Instance.bots.Remove(animal as Bot);
        peacefulAbility.AddDeactivator(this);
        isAlly = true;
        ally = animal;
        animal.side = Animal.Side.Ally;
        pathFindAbility.target = ally.transform;

        triggerCollider.itemCheckers.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (ally != null)
        {
            // Drops this follower from the list held by the ally's GetAllysAbility.
            ally.GetAbility<GetAllysAbility>().allies.Remove(this);
        }
    }
}
