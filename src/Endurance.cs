/*
 * A Stat whose value changes only through a signed delta.
 */
using UnityEngine;

public class Endurance : Stat
{
    public void Change(float delta)
    {
        Value += delta;
    }
}
