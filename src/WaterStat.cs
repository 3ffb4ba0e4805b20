/*
 * Adds no members, so it falls and clamps exactly as Stat.
 */
using UnityEngine;

public class WaterStat : Stat
{
}
