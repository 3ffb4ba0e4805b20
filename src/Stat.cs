using UnityEngine;

/// <summary>
/// A stat of the animal, held between 0 and maxValue. While it is active it falls by decreaseSpeed
/// per second.
/// </summary>
public class Stat : PassiveAbility
{
    public float startMaxValue = 100;
    public float decreaseSpeed;
    [SerializeField]
    protected float value = 100;

    public virtual float maxValue
    {
        get { return startMaxValue; }
    }

    public virtual float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp(value, 0, maxValue); }
    }

    public override void Act()
    {
        base.Act();
        Value -= decreaseSpeed * refreshTime;
    }
}
