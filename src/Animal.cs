using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An animal: its abilities sit on its child objects. Awake gathers them (inactive ones too) and
/// wakes them; Start starts those not already started (ForceStart) and applies their levels.
/// </summary>
public class Animal : MonoBehaviour
{
    public enum Side { Neutral, Enemie, Ally }

    public Side side;
    public List<Ability> abilities;
    public AudioSource audioSource;
    public Animator animator;
    public Rigidbody rb;
    public float size = 1;
    public GameObject mapMark;

    protected virtual void Awake()
    {
        abilities = new List<Ability>(GetComponentsInChildren<Ability>(true));
        foreach (var ability in abilities)
            ability.AbilityAwake();
    }

    protected virtual void Start()
    {
        foreach (var ability in abilities)
            if (!ability.started)
                ability.AbilityStart();
        foreach (var ability in abilities)
            ability.UpdateLevel();
    }

    public T GetAbility<T>() where T : Ability
    {
        foreach (var ability in abilities)
            if (ability is T)
                return (T)ability;
        return null;
    }

    public Ability GetAbility(Type type)
    {
        if (type == null)
            return null;
        return abilities.Find(o => type.IsInstanceOfType(o));
    }

    public List<T> GetAbilities<T>() where T : Ability
    {
        List<T> result = new List<T>();
        foreach (var ability in abilities)
            if (ability is T)
                result.Add((T)ability);
        return result;
    }
}
