/*
 * Keeps an animal harmless until it is hurt. Aggression is switched off at start. The first Act
 * that finds health below maximum switches peaceful behaviour off and aggression on, then
 * deactivates this ability so the change cannot be undone by it.
 */
using UnityEngine;

public class NeutralAbility : PassiveAbility
{
    Health health;
    PeacefulAbility peacefulAbility;
    AgressiveAbility agressiveAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        agressiveAbility = GetAbility<AgressiveAbility>();
        if (agressiveAbility)
            agressiveAbility.AddDeactivator(this);
    }

    public override void Act()
    {
        base.Act();
        if (health.Value < health.maxValue)
        {
            if (peacefulAbility)
                peacefulAbility.AddDeactivator(this);
            if (agressiveAbility)
                agressiveAbility.RemoveDeactivator(this);
            AddDeactivator(this);
        }
    }
}
