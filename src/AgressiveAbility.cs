/*
 * Makes an animal chase the player once the player comes within agressiveRadius, and give up once
 * the player is more than letItGoRadius from the point where the chase began. While chasing, it
 * blocks PeacefulAbility, aims the path finder at the player and registers with the trigger
 * collider, which reports animals entering and leaving through CheckItem and UncheckItem. While
 * any tracked animal is inside the trigger during a chase, movement is blocked and the attack is
 * triggered on each Act.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgressiveAbility : PassiveAbility
{
	public float agressiveRadius = 20;
    public float letItGoRadius = 30;
    float agressiveRadiusSquared;
    float letItGoRadiusSquared;
    public PlayerTriggerCollider triggerCollider;

    Transform player;
    PeacefulAbility peaceful;
    PathFindAbility pathFinder;
    AttackAbility attackAbility;
    MoveAbility move;

    public bool activated = false;
    Vector3 agressiveStartPos;
    List<Animal> otherAnimals;

    public override void AbilityStart()
    {
        base.AbilityStart();
        // Squares are computed once so Act can compare against sqrMagnitude without a square root;
        // a radius of 20 becomes 400.
        agressiveRadiusSquared = agressiveRadius * agressiveRadius;
        letItGoRadiusSquared = letItGoRadius * letItGoRadius;
        otherAnimals = new List<Animal>();
        player = Player.Instance.transform;
        peaceful = GetAbility<PeacefulAbility>();
        pathFinder = GetAbility<PathFindAbility>();
        attackAbility = GetAbility<AttackAbility>();
        move = GetAbility<MoveAbility>();
        pathFinder.needToLookAtTarget = true;
    }

    public override void Act()
    {
        base.Act();

        if (!activated)
        {
            float distanceSquared = (animal.transform.position - player.position).sqrMagnitude;
            if (distanceSquared < agressiveRadiusSquared)
            {
                activated = true;
                // The release test uses this fixed start point, not the animal's current position:
                // with letItGoRadius 30, the chase ends when the player is more than 30 units from
                // here, however close the animal is.
                agressiveStartPos = animal.transform.position;
                if (peaceful != null)
                    peaceful.AddDeactivator(this);
                pathFinder.target = player;
                triggerCollider.itemCheckers.Add(this);
            }
        }
        else
        {
            var distanceSquared = (agressiveStartPos - player.position).sqrMagnitude;
            if(distanceSquared > letItGoRadiusSquared)
            {                
                activated = false;
                if (peaceful != null)
                    peaceful.RemoveDeactivator(this);
                // Pointing the path finder at the animal's own transform stops the pursuit.
                pathFinder.target = animal.transform;
                triggerCollider.itemCheckers.Remove(this);
                // No leave is reported while unregistered, so the list starts afresh.
                otherAnimals.Clear();
            }
        }

        // The move deactivator is added on each Act while in contact and removed on every other
        // Act.
        if (activated && otherAnimals.Count > 0)
        {
            move.AddDeactivator(this);
            attackAbility.Act();
        }
        else
        {
            move.RemoveDeactivator(this);
        }            
    }

    public override bool CheckItem(GameObject item)
    {
        // Only objects with an Animal component are tracked; all objects still pass to the base
        // check.
        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
            otherAnimals.Add(animal);
        return base.CheckItem(item);
    }

    public override void UncheckItem(GameObject item)
    {
        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
            otherAnimals.Remove(animal);
        base.UncheckItem(item);
    }
}
