/*
 * Makes an animal idle or wander, and flee once hurt. Act either keeps it in place by targeting
 * its own transform or picks a random waypoint. Update sends a hurt animal to a new random
 * waypoint each time the previous one is reached.
 */
using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

public class PeacefulAbility : PassiveAbility
{
    PathFindAbility pathFinder;
    public float standPossibility = 0.5f;

    Health health;
    private bool scared;

    public override void AbilityStart()
    {
        base.AbilityStart();
        pathFinder = GetAbility<PathFindAbility>();
        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();

        // Standing still needs full health and a roll above standPossibility; at 0.5, a healthy
        // animal stands about half the time, and a hurt one always wanders.
        if (Random.value > standPossibility && health.Value == health.maxValue)
        {
            pathFinder.target = animal.transform;
        }
        else
        {
            pathFinder.target = BotManager.Instance.wayPoints.RandomItem();
        }
    }

    void Update()
    {
        // Once scared, a new flight point is chosen only after the current target is reached.
        if (!scared || pathFinder.TargetReached)
        {
            if (health.Value < health.maxValue)
            {
                scared = true;
                pathFinder.target = BotManager.Instance.wayPoints.RandomItem();
            }
        }
    }
}
