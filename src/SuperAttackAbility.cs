/*
 * Adds no members, so it acts exactly as AttackAbility.
 */
using UnityEngine;

public class SuperAttackAbility : AttackAbility
{
}
