using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

/// <summary>
/// Health at 0 is death: the animal's other abilities are deactivated and the body stays. For the
/// player the continue screen is shown. Raising the value again brings the abilities back.
/// </summary>
public class Health : Stat
{
    float maxValueMultiplier = 1;

    public float MaxValueMultiplier
    {
        get { return maxValueMultiplier; }
        set
        {
            maxValueMultiplier = value;
            Value = Value;
        }
    }

    public override float maxValue
    {
        get { return startMaxValue * maxValueMultiplier; }
    }

    public override float Value
    {
        get { return base.Value; }
        set
        {
            bool wasAlive = base.Value > 0;
            base.Value = value;
            if (wasAlive && base.Value == 0)
                Die();
            else if (!wasAlive && base.Value > 0)
                Revive();
        }
    }

    /// <summary>
    /// Returns true when this hit killed the animal.
    /// </summary>
    public bool ApplyDamage(float damage, bool fromAttack, bool showDamage)
    {
        bool wasAlive = Value > 0;
        Value -= damage;
        return wasAlive && Value == 0;
    }

    void Die()
    {
        foreach (var ability in animal.abilities.ToArray())
            if (ability != this)
                ability.AddDeactivator(this);
        if (animal == Player.Instance && GameManager.Instance != null)
            GameManager.Instance.ShowContinue();
    }

    void Revive()
    {
        foreach (var ability in animal.abilities.ToArray())
            ability.RemoveDeactivator(this);
    }
}
