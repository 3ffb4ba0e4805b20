/*
 * Holds the flight speed factor that UpdateLevel sets from perLevelStats at index level.
 */
using UnityEngine;

public class FlightSpeedAbility : Ability {
	public float[] perLevelStats;
	public float currentSpeed = 0.2f;

	public override void UpdateLevel ()
	{
		currentSpeed = perLevelStats [level];
	}
}
