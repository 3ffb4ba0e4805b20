/*
 * Builds the animal's group of allies and keeps the group size in PlayerPrefs. On start it adopts
 * allies of existing children and spawns random ally prefabs to reach the saved count. All of this
 * is skipped in scene 0. Nearby same-side, living, not-yet-allied animals become activators, and
 * Act recruits one at random within a cap that grows with level. Recruiting updates the saved
 * counts and mission progress. A mission task event re-reports FindFemale progress when a
 * non-child ally exists.
 */
using UnityEngine;
using System.Collections.Generic;
using eslrqLhtkPv4284Nm5090X2391;

public class GetAllysAbility : ActiveAbility {
	public PlayerTriggerCollider triggerCollider;

	public List<AllyAbility> allies;
	public int alliesCount;
	public int alliesPerLevel = 1;

	[ColorBackground (ColorBackground.ColorType.DebugOnly)]
	[SerializeField]
	List<AllyAbility> inTriggerAllies;

	MakeChildAbility makeChildAbility = null;

	public override void AbilityAwake ()
	{
		base.AbilityAwake ();

		// Not subscribed in scene 0, where AbilityStart also returns before the lists are created.
		if (Application.loadedLevel != 0 && MissionManager.Instance)
			MissionManager.Instance.CurrentMissionTaskEvent += CheckTask;
	}

	public override void AbilityStart ()
	{
		base.AbilityStart ();

		if (Application.loadedLevel == 0)
			return;
		
		inTriggerAllies = new List<AllyAbility>();
		allies = new List<AllyAbility>();

		triggerCollider.itemCheckers.Add (this);

		makeChildAbility = GetAbility<MakeChildAbility>();

		SpawnAllies ();
	}

	void SpawnAllies()
	{
		alliesCount = PlayerPrefs.GetInt ("alliesCount");
		if (makeChildAbility != null)
		{
			ChildAbility[] childs = FindObjectsOfType<ChildAbility>();
			foreach (ChildAbility ca in childs)
			{
				AllyAbility ally = ca.GetAbility<AllyAbility>();
				if (ally != null)
				{
					ally.SetAlly (animal);
					allies.Add (ally);
				}
			}
		}

		int childsCount = PlayerPrefs.GetInt ("childsCount");
		// alliesCount includes children, so only the difference is spawned: saved 5 and
		// childsCount 2 spawn three, i from 2 to 4; none if childsCount is not below alliesCount.
		for (int i = childsCount; i < alliesCount; i++)
		{
			GameObject allyGo = Instantiate (GamePrefabs.Instance.allys.RandomItem (), this.animal.transform.position.RandomizeXZ (2f), this.animal.transform.rotation);

			Animal animal = allyGo.GetComponent<Animal>();
			AllyAbility ally = animal.GetAbility<AllyAbility>();

			// Each new instance is started with ForceStart before being bound to this animal.
			ally.ForceStart ();
			ally.SetAlly (this.animal);

			allies.Add (ally);
		}
	}

	public override void Act ()
	{
		base.Act ();

		// Cap is level*alliesPerLevel+1: at level 2 with one per level, recruiting stops at 3
		// allies.
		if (allies.Count >= level * alliesPerLevel + 1)
		{
			GameManager.Instance.ShowInfo ("Upgrade your group ability in shop to get more animals!");
			return;
		}

		// Only AllyAbility activators are candidates; an empty pick is skipped by the null check.
		Object ally = activators.FindAll (o => o as AllyAbility != null).RandomItem();

		if (ally != null)
			AddAlly (ally as AllyAbility);
	}

	public void AddAlly(AllyAbility ally)
	{
		// Already-allied animals are ignored, so counts are not raised twice.
		if (!ally.isAlly)
		{
			ally.SetAlly (animal);

			++alliesCount;
			PlayerPrefs.SetInt ("alliesCount", alliesCount);

			RemoveActivator (ally);

			allies.Add (ally);

			GameManager.Instance.ShowInfo ("You've got a new animal in your group!", 3f);

			// Adults count toward FindFemale; a child instead raises the saved childsCount and is
			// dropped from MakeChildAbility's grown children.
			if (ally.GetAbility<ChildAbility>() == null)
			{
				Mission.Progress (TaskType.FindFemale, 1);
			}
			else
			{
				++makeChildAbility.childsCount;
				PlayerPrefs.SetInt ("childsCount", makeChildAbility.childsCount);
				
				makeChildAbility.RemoveGrownChild (ally.GetAbility<ChildAbility>());
				
				Mission.Progress (TaskType.GetChildToAGroup, 1);
			}

			PlayerPrefs.Save ();
		}
	}

	void CheckTask(TaskType type)
	{
		if (type == TaskType.FindFemale)
		{
			// Reports progress once if any ally is not a child.
			foreach (AllyAbility ally in allies)
				if (ally.GetAbility<ChildAbility>() == null)
				{
					Mission.Progress (TaskType.FindFemale, 1);
					break;
				}
		}
	}

	public override bool CheckItem (GameObject item)
	{
		Animal animal = item.GetComponent<Animal>();

		if (animal != null && animal.side == this.animal.side)
		{
			AllyAbility allyAbility = animal.GetAbility<AllyAbility>();

			// Qualifies when its AllyAbility is active and not yet allied; an animal without
			// Health counts as alive.
			bool canActivate = allyAbility != null && allyAbility.active && !allyAbility.isAlly;

			Health health = animal.GetAbility<Health>();

			bool isAlive = health == null || health.Value > 0;

			if (canActivate && isAlive)
			{
				AddActivator (allyAbility);
				return true;
			}
		}

		return false;
	}

	public override void UncheckItem (GameObject item)
	{
		// Both the object and its AllyAbility are removed, since CheckItem registers the
		// AllyAbility.
		RemoveActivator (item);

		Animal animal = item.GetComponent<Animal> ();

		if (animal != null)
		{
			AllyAbility allyAbility = animal.GetAbility<AllyAbility> ();

			RemoveActivator (allyAbility);
		}
	}
}
