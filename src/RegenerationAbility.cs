/*
 * Heals the animal by regenSpeed * refreshTime on each Act while satiety is above 0.1, and takes
 * that rate from a per-level table.
 */
using UnityEngine;

public class RegenerationAbility : PassiveAbility {

	public float regenSpeed = 0.5f;

	private Health health;
	private Satiety satiety;

    	public override void AbilityStart()
	{
		base.AbilityStart();
        health = this.GetAbility<Health>();
		satiety = this.GetAbility<Satiety>();
	}

	public override void Act()
	{
		base.Act();
		if (satiety.Value > 0.1f)
		{
			health.Value += regenSpeed * refreshTime;
		}
	}

    public float[] perLevelRegenerationSpeed;

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // level must be a valid index into perLevelRegenerationSpeed.
        regenSpeed = perLevelRegenerationSpeed[level];
    }

}
