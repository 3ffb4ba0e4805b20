/*
 * Each Act refills health to its maximum and, when isPlayer is set, also satiety, endurance and
 * sleepinness, so these stats never drain. References are fetched once at start; a non-player
 * needs only Health, a player all four.
 */
using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

public class KeepStatsMaxedAbility : PassiveAbility
{
    Health health;
    Satiety satiety;
    Endurance endurance;
    Sleepinness sleepinness;
    public bool isPlayer;

    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        endurance = GetAbility<Endurance>();
        sleepinness = GetAbility<Sleepinness>();
    }

    public override void Act()
    {
        base.Act();
        health.Value = health.maxValue;
        if (isPlayer)
        {
            satiety.Value = satiety.maxValue;
            endurance.Value = endurance.maxValue;
            sleepinness.Value = sleepinness.maxValue;
        }
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
    }
}
