/*
 * A SuperAttackAbility subtype that adds no members of its own.
 */
using UnityEngine;

public class ChargeAttackAbility : SuperAttackAbility
{
}
