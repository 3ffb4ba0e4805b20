/*
 * Holds a flight distance that UpdateLevel sets from perLevelStats at index level.
 */
using UnityEngine;

public class FlightDistanceAbility : Ability {

	public float[] perLevelStats;
	public float currentDistance = 0.25f;

	public override void UpdateLevel ()
	{
		currentDistance = perLevelStats [level];
	}
}
