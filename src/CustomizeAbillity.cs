/*
 * Holds a chosen variant index in the range 0 to totalObjects minus 1 and passes it to the Set
 * hook that subclasses override. Non-player animals with no preset choice pick a random index on
 * start.
 */
using UnityEngine;

public class CustomizeAbillity : Ability
{
    public int totalObjects;

    [Header("Customize")]
    public int selected = -1;

    public override void AbilityStart()
    {
        base.AbilityStart();
        if (selected < 0 && !playerAbility)
        {
            selected = Random.Range(0, totalObjects);
        }
        SetCustom(selected);
    }

    public void SetCustom(int set)
    {
        // An index past the end wraps to 0; with 3 variants, 5 becomes 0.
        if (set >= totalObjects)
            set = 0;
        selected = set;

        Set();
    }

    public void SetCustom()
    {
        Set();
    }

    protected virtual void Set() { }
}
