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
        UpdateState();
    }

    public bool RemoveActivator(Object activator)
    {
        if (!activators.Remove(activator))
            return false;
        UpdateState();
        return true;
    }

    protected void ClearActivators()
    {
        activators.Clear();
        UpdateState();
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
