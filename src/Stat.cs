using UnityEngine;

/// <summary>
/// A stat of the animal, held between 0 and maxValue.
/// </summary>
public class Stat : Ability
{
    public float startMaxValue = 100;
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
}
