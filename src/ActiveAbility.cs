using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An ability used through its button. It is active while it has at least one activator (an item in
/// the trigger, or itself) and no deactivator; the button shows while it is active.
/// </summary>
public class ActiveAbility : Ability
{
    public Button button;
    public Sprite buttonSprite;
    public AudioClip actionSound;
    public ButtonCoolDown buttonCoolDown;

    protected List<Object> activators = new List<Object>();

    public override bool active
    {
        get { return base.active && activators.Count > 0; }
    }

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        UpdateState();
        if (button != null)
        {
            button.onClick.AddListener(Click);
            button.gameObject.SetActive(gameObject.activeSelf);
        }
    }

    void Click()
    {
        Act();
        if (buttonCoolDown != null)
            buttonCoolDown.StartCoolDown();
    }

    public override void Act()
    {
        base.Act();
        if (actionSound != null && animal.audioSource != null)
            animal.audioSource.PlayOneShot(actionSound);
    }

    protected virtual void Update() { }

    protected void AddActivator(Object activator)
    {
        if (activators.Contains(activator))
            return;
        activators.Add(activator);
        UpdateActivators();
    }

    public bool RemoveActivator(Object activator)
    {
        bool removed = activators.Remove(activator);
        UpdateActivators();
        return removed;
    }

    protected void ClearActivators()
    {
        activators.Clear();
        UpdateActivators();
    }

    /// <summary>
    /// After a change of activators the button follows the state, also when the state stayed the
    /// same (a button hidden for a while, as during a sleep, shows again).
    /// </summary>
    void UpdateActivators()
    {
        bool wasActive = gameObject.activeSelf;
        UpdateState();
        if (gameObject.activeSelf != wasActive)
            return;
        if (active)
            OnActivate();
        else
            OnDeactivate();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (button != null)
            button.gameObject.SetActive(true);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (button != null)
            button.gameObject.SetActive(false);
    }
}
