using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every ability. An ability sits on its own child object of its animal and is active while
/// that object is active: it has no deactivator. Animal calls AbilityAwake, AbilityStart and
/// UpdateLevel; no Awake, Start or Update is declared here, since subclasses declare their own.
/// </summary>
public class Ability : MonoBehaviour
{
    public int level;
    [SerializeField]
    protected bool inMenu;
    protected List<Object> deactivators = new List<Object>();

    Animal owner;

    public Animal animal
    {
        get
        {
            // Found lazily, so it also works before Animal.Awake and on inactive objects.
            for (Transform t = transform; owner == null && t != null; t = t.parent)
                owner = t.GetComponent<Animal>();
            return owner;
        }
    }

    /// <summary>
    /// Set by AbilityStart, so that an ability started early (ForceStart) is not started again.
    /// </summary>
    public bool started { get; private set; }

    public virtual bool active
    {
        get { return deactivators.Count == 0; }
    }

    protected bool playerAbility
    {
        get { return animal != null && animal == Player.Instance; }
    }

    public T GetAbility<T>() where T : Ability
    {
        return animal.GetAbility<T>();
    }

    protected List<T> GetAbilities<T>() where T : Ability
    {
        return animal.GetAbilities<T>();
    }

    public virtual void AbilityAwake() { }

    public virtual void AbilityStart()
    {
        started = true;
    }

    public virtual void Act() { }

    public virtual bool CheckItem(GameObject item)
    {
        return false;
    }

    public virtual void UncheckItem(GameObject item) { }

    public virtual void UpdateLevel() { }

    public void AddDeactivator(Object deactivator)
    {
        if (deactivators.Contains(deactivator))
            return;
        deactivators.Add(deactivator);
        UpdateState();
    }

    public bool RemoveDeactivator(Object deactivator)
    {
        if (!deactivators.Remove(deactivator))
            return false;
        UpdateState();
        return true;
    }

    protected virtual void UpdateState()
    {
        gameObject.SetActive(active);
    }

    protected virtual void OnActivate() { }

    protected virtual void OnDeactivate() { }

    void OnEnable()
    {
        OnActivate();
    }

    void OnDisable()
    {
        OnDeactivate();
    }

    protected virtual void OnDestroy()
    {
        if (animal != null)
            animal.abilities.Remove(this);
    }
}
