/*
 * Lets an animal eat food found by its trigger. CheckItem records the food and makes it an
 * activator, Act starts eating, and Update eats a little each frame and converts the amount into
 * health and satiety. Ate ends the meal and rewards a player. UncheckItem clears food that has
 * left the trigger and looks for another.
 */
using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

public class EatAbility : ActiveAbility
{
    public PlayerTriggerCollider trigger;
    public Food food;
    public bool isEating;

    Health health;
    Satiety satiety;

    public float eatSpeed = 10;
    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        trigger.itemCheckers.Add(this);
    }

    public override void Act()
    {
        if (food != null)
        {
            isEating = true;
            UIController.Instance.ResetProgressBar(buttonSprite, food.progress);
            animal.audioSource.PlayOneShot(actionSound);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (food != null && isEating)
        {
            animal.animator.SetTrigger("eating");
            // Eat returns how much was eaten this frame; the sum of these amounts drives the
            // restoration below.
            float eatenTimed = food.Eat(this, eatSpeed * Time.deltaTime);
            if (food != null && eatenTimed > 0)
            {
                UIController.Instance.ShowProgress(buttonSprite, food.progress);
                if (health != null)
                {
                    health.Value += eatenTimed * food.healthRestore;
                }
                if (satiety != null)
                {
                    // satietyRestore acts as a percentage of maxValue: eating 0.5 with restore 40
                    // and max 100 adds 0.5 × 40 × 0.01 × 100 = 20.
                    satiety.Value += eatenTimed * food.satietyRestore * 0.01f * satiety.maxValue;
                }
            }
        }
    }

    public void Ate(float size,bool isCorpse)
    {
        if (playerAbility)
        {
            // Only the player is paid: 5 for ordinary food, 1 for a corpse.
            GameManager.Instance.AddMoney(!isCorpse ? 5 : 1);
            Mission.Progress(TaskType.Eat, 1);
        }
        isEating = false;
    }

    public override bool CheckItem(GameObject item)
    {
        bool result = false;
        if (food == null)
        {
            isEating = false;
        }
        if (item != null)
        {
            if (item.CompareTag("food") || item.CompareTag("specialFood"))
            {
                AddActivator(item);
                // Each accepted item replaces the current food, so the most recently detected food
                // is the one eaten.
                food = Food.Check(item);
                result = true;
            }
        }

        if (food == null)
        {
            isEating = false;
        }

        return result;
    }

    public override void UncheckItem(GameObject item)
    {
        if (RemoveActivator(item))
        {
            if (food != null && food.gameObject == item)
            {
                isEating = false;
                food = null;
            }

            // After losing its food, the animal takes the first other collided object that
            // CheckItem accepts.
            if (food == null)
                foreach (GameObject obj in trigger.collidedObjects)
                {
                    if (obj != null && CheckItem(obj))
                        break;
                }
        }
    }
}
