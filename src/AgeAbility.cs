/*
 * Age assets describe a growth stage: a uniform scale, a stats multiplier, an optional skin and
 * ability type names to switch off. AgeAbility treats selected as an index into its ages list, and
 * Set applies that stage to the animal: scale, ability deactivators, stat multipliers, a material
 * refresh, a camera rescale, mission progress and a callback with the new scale. Grow advances the
 * index with wraparound and calls Set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Age", menuName = "Create new age", order = 1000)]
public class Age : ScriptableObject
{
    public List<string> abilitiesTypesToDeactivate;
    public Material uniqueOverrideSkin;
    public float scale = 1;
    [Header("Множитель статов настраивается для каждого проекта отдельно! См. код")]
    public float statsMultiplier = 1;
}

public class AgeAbility : CustomizeAbillity
{
    public List<Age> ages;
    public Age currentAge;
    public UnityAction<float> SetAgeAction;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        // totalObjects mirrors the list size, so Grow's wraparound keeps selected a valid index
        // into ages.
        totalObjects = ages.Count;
    }

    override protected void Set()
    {
        var age = ages[selected];
        animal.transform.localScale = Vector3.one * age.scale;
        List<Ability> toDeactivate = new List<Ability>();
        foreach (var i in age.abilitiesTypesToDeactivate)
        {
            // Entries must be type names that Type.GetType can resolve; abilities the animal lacks
            // are skipped.
            Type type = Type.GetType(i);
            Ability ability = animal.GetAbility(type);
            if (ability != null)
                toDeactivate.Add(ability);
        }

        // currentAge still holds the previously applied stage here; on the first Set it is null
        // and nothing needs re-enabling.
        if (currentAge != null)
        {
            List<Ability> toActivate = new List<Ability>();
            foreach (var i in currentAge.abilitiesTypesToDeactivate)
            {
                Type type = Type.GetType(i);
                Ability ability = animal.GetAbility(type);
                if (ability != null)
                    toActivate.Add(ability);
            }

            // An ability blocked by both the old and the new stage is dropped from toActivate, so
            // it is not released here only to be blocked again below.
            foreach (Ability i in toDeactivate)
                toActivate.Remove(i);
            foreach (Ability i in toActivate)
                i.RemoveDeactivator(this);
        }

        foreach (Ability i in toDeactivate)
            i.AddDeactivator(this);

        ApplyStatsMultiplier(age.statsMultiplier);
        // Assigned before SetPubl, the camera scaler and the callback run, so code after this
        // point sees the new stage.
        currentAge = age;
        GetAbility<CustomizeMaterialAbility>().SetPubl();
        if (CameraRigAgeScaler.Instance)
            CameraRigAgeScaler.Instance.SetScale();

        // The stage at index 2 counts as adult for the mission, and only for the player's own
        // instance; ages therefore needs at least three entries.
        if (currentAge == ages[2] && playerAbility && Player.Instance.abilities.Contains(this))
            Mission.Progress(TaskType.GrowToAdult, 1);

        if (SetAgeAction != null)
            SetAgeAction(currentAge.scale);
    }

    public void Grow()
    {
        // With three ages, selected goes 0, 1, 2, then 3 wraps back to 0.
        selected++;
        if (selected >= totalObjects)
            selected = 0;
        Set();
    }

    /// <summary>
    /// One value scales attack damage, every MoveAbility's speed and the health maximum together.
    /// </summary>
    protected void ApplyStatsMultiplier(float multiplier)
    {
        var attackAbility = GetAbility<AttackAbility>();
        if(attackAbility != null)
            attackAbility.damageMultiplier = multiplier;
        var moveAbilities = GetAbilities<MoveAbility>();
        foreach(var i in moveAbilities)
            i.speedMultiplyer = multiplier;

        var health = GetAbility<Health>();
        if (health != null)
            health.MaxValueMultiplier = multiplier;
    }
}
