/*
 * Holds a fatigue value that UpdateLevel sets from perLevelStats at index level.
 */
using UnityEngine;

public class FatigueAbility : Ability {
	public float[] perLevelStats;
	public float currentFatigue = 100;

	public override void UpdateLevel ()
	{
		currentFatigue = perLevelStats [level];
	}
}
