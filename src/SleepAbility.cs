/*
 * Puts the animal to sleep at a Home or on demand. CheckItem arms the ability inside a Home
 * trigger; Act starts a sleep that restores sleepiness by 10000, and ForcedSleep starts one that
 * restores forcedSleepRegen. The coroutine pauses every other active ability, freezes the body,
 * fades to black and stops game time for six real seconds. It then restores sleepiness and full
 * health and undoes each of those changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SleepAbility : ActiveAbility {

    public Sprite sleepSprite;

	public float forcedSleepRegen = 30;

	public PlayerTriggerCollider triggerCollider;

	private Sleepinness sleepiness;
	private Health health;

	private GameObject home;

	public float sleepTime = 5;

	List<Ability> disabledAbilities;

	public override void AbilityStart() {
		base.AbilityStart();
		health = this.GetAbility<Health>();
		sleepiness = this.GetAbility<Sleepinness>();
		triggerCollider.itemCheckers.Add(this);
	}

   	public override void Act()
    {
		base.Act();

		StartCoroutine(SleepCoroutine(10000));
   	}

   	public override bool CheckItem(GameObject item) {
		if (item.CompareTag("Home")) {
			home = item;
			AddActivator(home);
		// Returns true for a Home once it is stored and added as an activator.
		return true;
		}
		return false;
	}

   	public override void UncheckItem(GameObject item) {
        if (item.CompareTag("Home")) {
            // Removes the stored Home, not the item passed in.
            RemoveActivator(home);
        }
   	}

	public void ForcedSleep() {
		AddActivator(this);
		StartCoroutine(SleepCoroutine(forcedSleepRegen));
	}

	IEnumerator SleepCoroutine(float sleepinnessRegen) {
		button.gameObject.SetActive(false);
		var constraints = animal.rb.constraints;
		disabledAbilities = new List<Ability>();
		foreach (var item in animal.abilities)
		{
			// Only abilities on active objects are paused, and the same list is used to resume
			// them, so abilities that were already inactive are left alone.
			if (item != this && item.gameObject.activeSelf)
			{
				disabledAbilities.Add(item);
				item.AddDeactivator(this);
			}
		}

		animal.rb.constraints = RigidbodyConstraints.FreezeAll;

		UIController.Instance.SetMainButtons(false);
		UIController.Instance.FadeTo(Color.black, 0.5f);
		yield return new WaitForSeconds(0.5f);

		// With timeScale 0, scaled waits would not advance, so this wait counts six seconds of
		// realtimeSinceStartup.
		Time.timeScale = 0;
		UIController.Instance.ShowProgressBar(sleepSprite, 0, 1, 5, true);
		var startTime = Time.realtimeSinceStartup;
		while (startTime + 6 > Time.realtimeSinceStartup)
			yield return 0;

		Time.timeScale = 1;

 		UIController.Instance.FadeTo(new Color(0,0,0,0), 1);
		UIController.Instance.SetMainButtons(true);

        if (sleepiness != null)
            sleepiness.Regen(sleepinnessRegen);

		// Health is always refilled to maxValue, whatever regen value was passed in.
		health.Value = health.maxValue;
        
		animal.rb.constraints = constraints;
		foreach (var item in disabledAbilities)
		{
			item.RemoveDeactivator(this);
		}
		// Removes this as an activator, which undoes ForcedSleep's AddActivator.
		RemoveActivator(this);
	}
}
