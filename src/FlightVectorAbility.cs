/*
 * Holds the flight tilt angle that UpdateLevel sets from perLevelStats at index level.
 */
using UnityEngine;

public class FlightVectorAbility : Ability {
	public float[] perLevelStats;
	public float currentVector = 45;

	public override void UpdateLevel ()
	{
		currentVector = perLevelStats [level];
	}
}
