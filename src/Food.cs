/*
 * Makes an object edible. Check finds or attaches a Food on a target, and Eat advances its
 * progress by a random share of each bite until it is finished. A finished item then either resets
 * (infinite) or is moved away and destroyed, along with its parent if asked. Awake derives a size
 * from renderer bounds when none is set, and keeps the non-trigger colliders for SetTrigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class Food : MonoBehaviour {
	public bool infinite;

	public float size;
	public float healthRestore = 15;
	public float satietyRestore = 15;
	public float progress;
	public bool isSpecial;
	public bool needToDestroyParent;
    public List<Collider> colliders;
	public bool isBag;

	/// <summary>
	/// Looks on the object first, then on its parents. Failing both, it adds a Food to the object,
	/// taking size from an Animal on it. It returns null only for a null target.
	/// </summary>
	public static Food Check(GameObject target){
		if(target == null) return null;
		Food food = target.GetComponent<Food>();
		if(food == null)
			food = target.GetComponentInParent<Food>();
		if(food == null) {
			food = target.AddComponent<Food> ();
			Animal animal = target.GetComponent<Animal> ();
			if (animal != null) {
				food.size = animal.size;
			}
		}
		return food;
	}

	void Awake(){
		// Size 0 means "derive it": the sum of the bounds diagonals of all child renderers.
		if(size == 0){
			var renderers = GetComponentsInChildren<Renderer>();
			foreach(var ren in renderers)
				size += ren.bounds.size.magnitude;
		}

        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        for (int i = 0; i < colliders.Count; i++)
        {
            // Triggers are dropped so SetTrigger toggles only the solid colliders; the index steps
            // back after each removal.
            if (colliders[i].isTrigger)
            {
                colliders.RemoveAt(i);
                i--;
            }
        }
	}

	public float Eat(EatAbility target, float damage){
		// Progress is capped at 1 on both sides, so the result is the share this bite ate. For
		// example, at 0.9 a bite that adds 0.3 returns 0.1.
		float prevProgress = progress >= 1 ? 1 : progress;
		if(progress < 1){
			// Each bite adds 20 to 40 percent of damage; damage 1 adds between 0.2 and 0.4.
			progress += damage * Random.Range(0.2f, 0.4f);
			if(progress >= 1){
				target.Ate(size, GetComponent<Animal>() != null);
				if(!infinite) {
					// Vector3.down times -999999 puts the object 999999 units up, out of play, for
					// the second before it is destroyed.
					transform.position = Vector3.down * -999999;
					Destroy (gameObject, 1);
					// The parent is removed only when this is its last child, and slightly after
					// the child.
					if (needToDestroyParent && transform.parent.childCount == 1) {
						Destroy (transform.parent.gameObject, 1.1f);
					}
				}
                else {
					progress = 0;
                }
			}
		}
		float currentProgress = progress >= 1 ? 1 : progress;
		return currentProgress - prevProgress;
	}

    public void SetTrigger(bool isTrigger)
    {
        foreach(var col in colliders)
        {
            col.isTrigger = isTrigger;
        }
    }
}
