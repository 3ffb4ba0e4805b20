/*
 * Adds nothing to Stat; abilities find it by its type.
 */
using UnityEngine;

public class Satiety : Stat
{
}
