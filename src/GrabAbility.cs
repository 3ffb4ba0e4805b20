/*
 * Lets the animal pick up, carry and drop food with one button that Act toggles. The trigger
 * reports food and child allies. The first small-enough food is remembered in food, and active
 * children in range are kept in childs. Pressing near a bag puts it straight in the mouth, while
 * ordinary food is first turned into a bag by MakeBag after a fade. While something is carried,
 * attack is deactivated. Dropping restores physics and feeds MakeChildAbility when a child is
 * near, then rescans the trigger for the next food.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GrabAbility : ActiveAbility {
	
	[Header("Grab")]
	public PlayerTriggerCollider triggerCollider;
	public UnityEngine.UI.Image buttonImage;
	public Sprite grabSprite;
	public Sprite releaseSprite;
	public Sprite feedSprite;

	[ColorBackground (ColorBackground.ColorType.ModelDependent)]
	public Transform mouth;

	EatAbility eatAbility;
	AttackAbility attackAbility;
	MakeChildAbility makeChildAbility;
	/// <summary>
	/// Child allies in the trigger; destroyed entries are pruned in Update.
	/// </summary>
	List<ChildAbility> childs = new List<ChildAbility>();

	/// <summary>
	/// Food within reach, set by CheckItem; foodInMouth is what is being carried.
	/// </summary>
	[HideInInspector]
	public Food food;
	
	[HideInInspector]
	public Food foodInMouth;

	Rigidbody foodRigidbody;

	public override void AbilityStart ()
	{
		base.AbilityStart ();

		eatAbility = GetAbility<EatAbility>();
		attackAbility = GetAbility<AttackAbility>();
		triggerCollider.itemCheckers.Add (this);

		makeChildAbility = GetAbility<MakeChildAbility>();
		if (makeChildAbility != null)
		{
			childs = new List<ChildAbility>();
		}
	}

	public override void Act ()
	{
		base.Act ();

		if (foodInMouth == null)
		{
			if (food != null)
			{
				if (!food.isBag)
				{
					// Pressing again during the wait starts it over, so only one bag is made.
					StopAllCoroutines ();
					StartCoroutine (MakeBag ());
				}
				else
				{
					// A bag is parented to the mouth at zero offset, made kinematic without
					// gravity so it follows the mouth, and set as a trigger.
					foodInMouth = food;

					if (attackAbility != null)
					{
						// Attack is blocked while carrying, and the enemy health bar is hidden.
						attackAbility.AddDeactivator (this);

						if (attackAbility.enemyHealthBar != null)
							attackAbility.enemyHealthBar.gameObject.SetActive (false);
					}

					foodInMouth.transform.parent = mouth;
					foodInMouth.transform.localPosition = Vector3.zero;
					foodInMouth.transform.localRotation = Quaternion.identity;
					foodRigidbody = foodInMouth.GetComponent<Rigidbody> ();
					if (foodRigidbody)
					{
						foodRigidbody.isKinematic = true;
						foodRigidbody.useGravity = false;
					}

					foodInMouth.SetTrigger (true);

					if (playerAbility)
					{
						buttonImage.sprite = releaseSprite;
					}
				}
			}
		}
		else
		{
			if (playerAbility)
			{
				buttonImage.sprite = grabSprite;

				// With MakeChildAbility and a child in range, the carried food is sent far below
				// the world and counted as fed.
				if (makeChildAbility != null && childs.Count > 0)
				{
					foodInMouth.transform.position = Vector3.down * 9999f;
					makeChildAbility.Fed ();
				}
			}

			foodInMouth.SetTrigger (false);

			// Unparented so it falls once its rigidbody is dynamic again.
			foodInMouth.transform.parent = null;
			
			attackAbility.RemoveDeactivator (foodInMouth);

			// Falls back to a rigidbody in children, as MakeBag looks it up.
			if (foodRigidbody == null)
				foodRigidbody = foodInMouth.GetComponentInChildren<Rigidbody> ();
			
			if (foodRigidbody)
			{
				foodRigidbody.isKinematic = false;
				foodRigidbody.useGravity = true;
			}

			foodInMouth = null;

			// Rescans objects still in the trigger so the next food can be taken without leaving
			// and re-entering.
			foreach (GameObject item in triggerCollider.collidedObjects)
				if (CheckItem(item))
					break;
		}
	}

	protected override void Update ()
	{
		base.Update ();

		// While nothing is carried, this ability's attack deactivator is cleared every frame.
		if (foodInMouth == null)
		{
			attackAbility.RemoveDeactivator (this);
		}
		else
		{
			bool foundActiveChild = false;
			for (int i = 0; i < childs.Count; i++)
			{
				// Destroyed children compare equal to null; stepping i back after RemoveAt avoids
				// skipping the next entry.
				if (childs[i] == null)
				{
					childs.RemoveAt (i);
					i--;
				}
				else if (childs[i].active)
				{
					foundActiveChild = true;
				}
			}
			if (makeChildAbility != null && foundActiveChild)
			{
				buttonImage.sprite = feedSprite;
			}
			else
			{
				// When no active child is near, the carried item shows the release sprite.
				buttonImage.sprite = releaseSprite;
			}
		}
	}

	public override bool CheckItem (GameObject item)
	{
		if (item != null && item.CompareTag ("food"))
		{
			// Only the first valid food is kept; later ones are still added as activators but do
			// not replace it. Food bigger than the animal, or rejected by Food.Check, returns
			// false.
			if (food == null)
			{
				food = Food.Check (item);
				if (food == null || food.size > animal.size)
				{
					food = null;
					return false;
				}
			}

			AddActivator (item);
		}
		else if (item != null && item.CompareTag ("ally"))
		{
			Animal animal = item.GetComponent<Animal> ();
			if (animal != null)
			{
				ChildAbility child = animal.GetAbility<ChildAbility>();
				// Only children with an active GameObject are tracked.
				if (child != null && child.gameObject.activeSelf)
				{
					childs.Add (child);
				}
			}
		}

		return base.CheckItem (item);
	}

	public override void UncheckItem (GameObject item)
	{
		if (item.CompareTag ("ally"))
		{
			Animal animal = item.GetComponent<Animal>();
			if (animal != null)
			{
				ChildAbility child = animal.GetAbility<ChildAbility>();
				if (child != null)
				{
					childs.Remove (child);
				}
			}
		}

		// When an activator leaves and food was set, food is cleared and the trigger rescanned so
		// other food in range can take its place.
		if (RemoveActivator (item))
		{
			if (food == null)
				return;

			if (playerAbility)
				buttonImage.sprite = grabSprite;

			food = null;

			foreach (GameObject collided in triggerCollider.collidedObjects)
				if (CheckItem (collided))
					break;
		}

		if (foodInMouth == null)
		{
			attackAbility.RemoveDeactivator (this);
		}

		base.UncheckItem (item);
	}

	IEnumerator MakeBag()
	{
		// Captured now because food can change during the wait; this item gets its size copied and
		// is moved away at the end.
		Food grabbed = food;
		UIController.Instance.FadeTo (Color.black, 1);
		UIController.Instance.ShowProgressBar (grabSprite, 
		                                       0, 
		                                       1, 
		                                       2.5f, 
		                                       true);

		// After the 3-second wait the screen fades back and a bag is spawned at the animal.
		yield return new WaitForSeconds (3);

		UIController.Instance.FadeTo (new Color(0,0,0, 0), 1);

		GameObject foodBag = GameObject.Instantiate (GamePrefabs.Instance.FoodBag, animal.transform.position, Quaternion.identity);

		Food bagFood = foodBag.GetComponent<Food>();

		if (grabbed != null)
			bagFood.size = grabbed.size;

		bagFood.isBag = true;

		foodInMouth = bagFood;

		attackAbility.AddDeactivator (this);

		if (attackAbility.enemyHealthBar != null)
			attackAbility.enemyHealthBar.gameObject.SetActive (false);

		foodInMouth.transform.parent = mouth;
		foodInMouth.transform.localPosition = Vector3.zero;
		foodInMouth.transform.localRotation = Quaternion.identity;
		
		foodRigidbody = foodInMouth.GetComponentInChildren<Rigidbody>();
		
		// A bag without a rigidbody gets one added, and it is kinematic while carried.
		if (foodRigidbody == null)
			foodRigidbody = foodInMouth.gameObject.AddComponent<Rigidbody>();
		
		foodRigidbody.isKinematic = true;
		
		foodInMouth.SetTrigger (true);
		
		if (playerAbility)
		{
			buttonImage.sprite = releaseSprite;
		}

		// The original food is moved far away rather than destroyed.
		if (grabbed != null)
			grabbed.transform.position = new Vector3(999,999,999);
	}
}
