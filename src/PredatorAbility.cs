/*
 * Lets a predator take dead neutral animals of another side as food. CheckItem, called from the
 * trigger collider, tags an already dead one as food and hands it to EatAbility; for a live one it
 * starts watching its Health. Act polls the watched Health values and, once one reaches zero, tags
 * that animal and passes it to the eat and grab abilities. UncheckItem stops the watch and
 * releases the eat target when the animal leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class PredatorAbility : PassiveAbility {

	public PlayerTriggerCollider triggerCollider;

	public bool playerCanMoveAnimals;

	private EatAbility eatAbility;
	private GrabAbility grabAbility;

    /// <summary>
    /// Health of live neutral animals inside the trigger, watched until they die.
    /// </summary>
    List<Health> itemsToCheck;

	public override void AbilityStart() {
		base.AbilityStart();
		eatAbility = animal.GetAbility<EatAbility>();
		grabAbility = GetAbility<GrabAbility>();
		triggerCollider.itemCheckers.Add(this);

        itemsToCheck = new List<Health>();
	}

	public override void Act() {
		base.Act();
		
        // Handed-over entries stay in the list, so each Act passes them on again while they remain
        // in the trigger.
        foreach (var item in itemsToCheck)
        {
            if(item != null)
            {
                // Here only exactly 0 counts as dead, while CheckItem accepts any value <= 0.
                if (item.Value == 0)
                {
                    var animal = item.animal;
                    var health = animal.GetAbility<Health>();

                    if (animal.side == Animal.Side.Neutral && health != null)
                    {
                        SetFoodTag(animal);
                        if (eatAbility != null)
                        {
                            eatAbility.food = Food.Check(animal.gameObject);
                            eatAbility.CheckItem(animal.gameObject);
                        }

                        if (grabAbility != null)
                            grabAbility.CheckItem(animal.gameObject);
                    }
                }
            }
            else
            {
                // A list cannot change during foreach, so the loop stops after one destroyed entry
                // is removed; any other null entries are removed on later calls.
                itemsToCheck.Remove(item);
                break;
            }
        }
	}

    void SetFoodTag(Animal otherAnimal)
    {
        otherAnimal.tag = "food";
    }

	public override bool CheckItem(GameObject item) {
		var otherAnimal = item.GetComponentInChildren<Animal>(true);

        if (otherAnimal != null && otherAnimal.side != animal.side)
        {
            var health = otherAnimal.GetAbility<Health>();

            if (otherAnimal.side == Animal.Side.Neutral && health != null)
            {
                if (health.Value <= 0)
                {

                    SetFoodTag(otherAnimal);

                    if (eatAbility != null)
                    {
                        eatAbility.food = Food.Check(item);
                        eatAbility.CheckItem(item);
                    }
                    // True only when a corpse was handed over; a live animal is watched and the
                    // method returns false.
                    return true;
                }
                else itemsToCheck.Add(health);
            }
        }

		return false;
	}

	public override void UncheckItem(GameObject item) {

		base.UncheckItem(item);

        // RemoveActivator reports whether this item was an eat activator, and only then is the
        // food target cleared.
        if (eatAbility != null && eatAbility.RemoveActivator(item))
            eatAbility.food = null;
        
        var otherAnimal = item.GetComponentInChildren<Animal>(true);
        
        if(otherAnimal != null && otherAnimal.side != animal.side)
        {
            var health = otherAnimal.GetAbility<Health>();

            if(health != null)
            {
                itemsToCheck.Remove(health);
            }
        }
    }
}
