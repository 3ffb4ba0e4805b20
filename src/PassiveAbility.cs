using System.Collections;
using UnityEngine;

/// <summary>
/// An ability that acts by itself every refreshTime seconds while it is active. Whatever delay has
/// gathered postpones the next Act.
/// </summary>
public class PassiveAbility : Ability
{
    public float refreshTime = 0.1f;
    public float delay;

    Coroutine refresh;

    protected override void OnActivate()
    {
        base.OnActivate();
        // The timer is a coroutine of its own, since subclasses declare their own Update; it stops
        // with the object and starts again on the next activation.
        if (refresh == null)
            refresh = StartCoroutine(Refresh());
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        refresh = null;
    }

    IEnumerator Refresh()
    {
        while (true)
        {
            yield return new WaitForSeconds(refreshTime);
            while (delay > 0)
            {
                float wait = delay;
                delay = 0;
                yield return new WaitForSeconds(wait);
            }
            Act();
        }
    }
}
