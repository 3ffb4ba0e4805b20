using UnityEngine;

/// <summary>
/// Running out of sleepiness puts the animal to sleep where it stands.
/// </summary>
public class Sleepinness : Stat
{
    public override float Value
    {
        get { return base.Value; }
        set
        {
            bool wasAwake = base.Value > 0;
            base.Value = value;
            if (!wasAwake || base.Value > 0)
                return;
            SleepAbility sleep = GetAbility<SleepAbility>();
            if (sleep != null)
                sleep.ForcedSleep();
        }
    }

    public void Regen(float amount)
    {
        Value += amount;
    }
}
