/*
 * Applies the selected material to every material slot of every renderer under root, or under the
 * animal when root is unset. An age-specific override skin takes precedence over the selection.
 */
using UnityEngine;

public class CustomizeMaterialAbility : CustomizeAbillity
{
    public Material[] materials;
    public Transform root;

    Renderer[] renderers;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        if (root != null)
        {
            // The true argument also gathers renderers on inactive children, so hidden parts get
            // the skin as well.
            renderers = root.GetComponentsInChildren<Renderer>(true);
        }
        else
        {
            renderers = animal.GetComponentsInChildren<Renderer>(true);
        }
        totalObjects = materials.Length;
    }

    protected override void Set()
    {
        if (renderers == null)
        {
            // Set can run before AbilityAwake has filled renderers, so the lookup is done on
            // demand.
            AbilityAwake();
        }
        var material = materials[selected];
        var ageAbility = GetAbility<AgeAbility>();
        if(ageAbility && ageAbility.currentAge && ageAbility.currentAge.uniqueOverrideSkin)
        {
            material = ageAbility.currentAge.uniqueOverrideSkin;
        }
        foreach (var value in renderers)
        {
            var mats = value.sharedMaterials;
            for (var i = 0; i < mats.Length; i++)
            {
                mats[i] = material;
            }
            // The array is edited as a copy and assigned back; sharedMaterials avoids creating
            // per-renderer material instances.
            value.sharedMaterials = mats;
        }
    }

    public void SetPubl()
    {
        Set();
    }
}
