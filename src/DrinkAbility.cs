/*
 * Lets an animal drink while its trigger touches an object on the Water layer. Each water object
 * becomes an activator, and each Act adds 20 to the WaterStat.
 */
using UnityEngine;

public class DrinkAbility : ActiveAbility
{
    public PlayerTriggerCollider trigger;

    WaterStat stat;
    /// <summary>
    /// Holds the layer index from NameToLayer and is compared directly with GameObject.layer, not
    /// used as a bit mask.
    /// </summary>
    LayerMask waterLayer;

    public override void AbilityStart()
    {
        base.AbilityStart();
        trigger.itemCheckers.Add(this);

        waterLayer = LayerMask.NameToLayer("Water");
        stat = GetAbility<WaterStat>();
    }

    public override void Act()
    {
        base.Act();
        stat.Value += 20;
    }

    public override bool CheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            AddActivator(item);
            return true;
        }
        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            RemoveActivator(item);
        }
    }
}
