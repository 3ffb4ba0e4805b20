/*
 * Drives a young animal until GrowUp is called. On start it quiets the mother's ally and peaceful
 * behaviour and sends her toward the child. It also turns off the child's own peaceful and ally
 * abilities and cuts its speed to a quarter. Each Act moves a helper target to a random spot near
 * home and paths there. When a child dies, the parent's persisted child count goes down, and
 * GrowUp restores normal behaviour and removes the mother.
 */
using System;
using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

public class ChildAbility : PassiveAbility
{
    public Transform home;
    public Animal parentFemale;
    public MakeChildAbility parent;
    public float eatFoodRadius = .5f;
    public LayerMask foodLayerMask;

    /// <summary>
    /// Set to Time.time in AbilityStart.
    /// </summary>
    public float childsBirthTime;

    EatAbility eatAbility;
    PathFindAbility pathFindAbility;
    PeacefulAbility peacefulAbility;
    AllyAbility allyAbility;
    MoveAbility moveAbility;

    Transform runTargetTransform;

    PeacefulAbility parentPeacefulAbility;
    AllyAbility parentAllyAbility;
    PathFindAbility parentPathFindAbility;

    Health healthAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        pathFindAbility = GetAbility<PathFindAbility>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        allyAbility = GetAbility<AllyAbility>();
        moveAbility = GetAbility<MoveAbility>();
        healthAbility = GetAbility<Health>();

        if (parentFemale != null)
        {
            parentAllyAbility = parentFemale.GetAbility<AllyAbility>();
            parentAllyAbility.AddDeactivator(this);

            parentPeacefulAbility = parentFemale.GetAbility<PeacefulAbility>();
            parentPeacefulAbility.AddDeactivator(this);

            parentPathFindAbility = parentFemale.GetAbility<PathFindAbility>();
            parentPathFindAbility.target = transform;
        }

        peacefulAbility.AddDeactivator(this);
        allyAbility.AddDeactivator(this);

        if (home != null)
        {
            // The child never paths to home directly but to this separate marker, which Act keeps
            // moving around home.
            runTargetTransform = new GameObject("childRunTarget").transform;
            runTargetTransform.position = home.position;
        }

        moveAbility.speedMultiplyer = 0.25f;

        childsBirthTime = Time.time;
    }

    public void ForceStart()
    {
        AbilityStart();
    }

    public override void Act()
    {
        base.Act();
        // Rebuilds the marker if it was destroyed, as long as home is still set.
        if (runTargetTransform == null && home != null)
        {
            runTargetTransform = new GameObject("childRunTarget").transform;
            runTargetTransform.position = home.position;
        }

        if (runTargetTransform != null)
        {
            // Offsets are uniform in [-eatFoodRadius, eatFoodRadius] on each axis, so with the
            // default 0.5 the target lands in a 1 by 1 square centred on home.
            float randX = UnityEngine.Random.Range(-1f, 1f) * eatFoodRadius;
            float randZ = UnityEngine.Random.Range(-1f, 1f) * eatFoodRadius;

            runTargetTransform.position = home.position + new Vector3(randX, 0, randZ);
            pathFindAbility.target = runTargetTransform;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (runTargetTransform != null)
            Destroy(runTargetTransform.gameObject);
        // The count is lowered only when the object is inactive and health is zero, that is when
        // the child died. The new value is written to PlayerPrefs under "childsCount".
        if (!gameObject.activeInHierarchy && healthAbility.Value == 0)
        {
            parent.childsCount--;
            PlayerPrefs.SetInt("childsCount", parent.childsCount);
        }
    }

    public void GrowUp()
    {
        // Lifts this child's deactivators from the parent ability and its own ally ability, then
        // switches off this ability so Act stops steering toward home.
        parent.RemoveDeactivator(this);
        allyAbility.RemoveDeactivator(this);
        AddDeactivator(this);
        moveAbility.speedMultiplyer = 1;
        animal.transform.localScale = Vector3.one * 1.5f;

        if (parentFemale != null)
        {
            Instantiate(GamePrefabs.Instance.childGrowUpParticles, animal.transform.position, Quaternion.identity);
            // The mother is destroyed after 0.1 seconds, once the grow-up particles have been
            // spawned at the child's position.
            Destroy(parentFemale.gameObject, 0.1f);
        }
    }
}
