/*
 * Turns the animal's movement into flight. Activation switches gravity off and deactivates the
 * listed abilities. For the player, it also deactivates the ground MoveAbility, and deactivation
 * undoes these steps. Each Move reads the sibling MoveAbility's direction, maps it to turn, climb
 * and forward speed, eases speed and tilt toward targets, and writes the rigidbody velocity
 * directly. Ground-layer objects reported by the trigger are kept in grounds, and CheckLandButtons
 * combines that list with the active state to pick which of the fly, land and sprint buttons to
 * show.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlyAbility : MoveAbility {
	[Header("Fly")]
	public bool activeAtStart;
	public PlayerTriggerCollider trigger;
	public float flySpeed = 3f;
	public float rotateAngles = 30f;
	public GameObject flyButton;
	public GameObject landButton;
	public GameObject controls;
	public GameObject sprintButton;
	public float enduranceDecrease = 0.5f;
	/// <summary>
	/// Divides vertical speed: with flySpeed 3 and the default 2, full climb input gives 1.5
	/// upward.
	/// </summary>
	public float verticalSpeedDivider = 2;

	public List<Ability> abilitiesToDeactivate;

	Endurance endurance;
	MoveAbility move;
	FlightSpeedAbility flightSpeed;
	FlightVectorAbility flightVector;

	int groundLayer;

	/// <summary>
	/// Ground-layer objects currently in the trigger; while flying, a non-empty list shows the land
	/// button. AbilityAwake replaces it with a new list.
	/// </summary>
	[SerializeField]
	List<GameObject> grounds;

	/// <summary>
	/// Eased forward speed; zeroed on deactivation so the next flight starts from rest.
	/// </summary>
	float currentFlySpeed;
	bool flyForward;
	bool flyBackward;

	Transform animalTransform;

	Vector3 vecUp = Vector3.up;

	public override void AbilityAwake ()
	{
		base.AbilityAwake ();

		grounds = new List<GameObject>();

		animalTransform = animal.transform;
	}

	public override void AbilityStart ()
	{
		endurance = GetAbility<Endurance>();
		move = GetAbility<MoveAbility>();
		flightSpeed = GetAbility<FlightSpeedAbility>();
		flightVector = GetAbility<FlightVectorAbility>();

		// When activeAtStart is false the ability adds itself as a deactivator and stays off until
		// Activate removes that entry.
		if (!activeAtStart)
			AddDeactivator (this);

		base.AbilityStart();

		groundLayer = LayerMask.NameToLayer("Ground");
	}

	protected override void OnActivate ()
	{
		base.OnActivate ();


		// Only the player gets an upward launch velocity of 15 on takeoff.
		if (animal == Player.Instance)
			animal.rb.velocity = Vector3.up * 15;


		animal.rb.useGravity = false;

		if (trigger != null)
			trigger.itemCheckers.Add (this);

		// The ground move ability is disabled only for the player, and skipped if it is this same
		// component.
		if (move != this && animal == Player.Instance)
			move.AddDeactivator (this);

		AttackAbility attack = animal.GetAbility<AttackAbility>();

		// Attack stays usable even when listed in abilitiesToDeactivate.
		foreach (Ability ab in abilitiesToDeactivate)
			if (ab != attack)
				ab.AddDeactivator (this);

		CheckLandButtons ();

		animal.animator.SetInteger ("moveType", 1);
		animal.animator.SetFloat ("moveForward", 0.1f);
	}



	protected override void Move ()
	{
		float currentSpeed;
		bool flying;

		if (playerAbility)
		{
			currentSpeed = flySpeed * flightSpeed.currentSpeed;

			// Endurance drains by enduranceDecrease per unit of refreshTime only while a direction
			// flag is set or speedMultiplyer exceeds 1.
			flying = flyForward || flyBackward || speedMultiplyer > 1;

			if (flying)
				endurance.Value -= enduranceDecrease * refreshTime;

			// Axes are remapped: move x turns, move z climbs, z is forward speed plus move y.
			// Example: flySpeed 3 times currentSpeed 0.2 gives 0.6 forward, -0.3 backward, and
			// 0.48 forward once endurance is at or below zero.
			moveDirection = new Vector3(
				move.moveDirection.x,
				move.moveDirection.z,
				(
					flying ?
						currentSpeed * (flyBackward ? -0.5f : (endurance.Value > 0 ? 1 : 0.8f)) :
						0
				) + move.moveDirection.y);
		}
		else
		{
			// Non-player animals use the MoveAbility direction unchanged, with no endurance drain.
			moveDirection = move.moveDirection;
		}


		// Eases toward the target at rate refreshTime*4, so speed ramps instead of jumping.
		currentFlySpeed = Mathf.Lerp (currentFlySpeed, moveDirection.z, refreshTime * 4);

		Vector3 forwardDirection = animalTransform.forward.XZ ().normalized * currentFlySpeed * moveSpeed;
		Vector3 flyUpDirection = vecUp * moveDirection.y * flySpeed / verticalSpeedDivider;

		Vector3 modifiedMoveDirection = (forwardDirection + flyUpDirection) * speedMultiplyer;

		// rotating
		animalTransform.eulerAngles += vecUp * moveDirection.x * rotateSpeed * refreshTime;

		var normalAngles = animalTransform.eulerAngles;

		// Euler angles come back in 0..360; mapping values above 180 to negative, e.g. 350 to -10,
		// keeps the lerp toward a small tilt from sweeping the long way round.
		if (normalAngles.x > 180)
			normalAngles.x -= 360;

		if (normalAngles.z > 180)
			normalAngles.z -= 360;

		if (flightVector)
			rotateAngles = flightVector.currentVector;

		// Target pitch is climb input times rotateAngles and target roll is turn input times
		// rotateAngles, both eased at refreshTime*4.
		Vector3 newDirection = Vector3.Lerp (normalAngles, animalTransform.eulerAngles.Y() - Vector3.right * moveDirection.y * rotateAngles - Vector3.forward * moveDirection.x * rotateAngles, refreshTime * 4) ;

		animalTransform.eulerAngles = newDirection;

		animal.rb.velocity = modifiedMoveDirection;
	}

	protected override void OnDeactivate ()
	{
		base.OnDeactivate ();

		if (trigger != null)
			trigger.itemCheckers.Remove (this);

		animal.rb.useGravity = true;

		flyForward = false;
		flyBackward = false;

		currentFlySpeed = 0;

		if (move != this)
			move.RemoveDeactivator (this);

		// Every listed ability, attack included, has this deactivator removed; destroyed entries
		// are skipped.
		foreach (Ability ab in abilitiesToDeactivate)
			if (ab)
				ab.RemoveDeactivator (this);
		
		CheckLandButtons ();

		animal.animator.SetInteger ("moveType", 0);
	}

	protected override void UpdateState ()
	{
		base.UpdateState ();

		CheckLandButtons ();
	}

	void CheckLandButtons()
	{
		if (inMenu)
			return;
		
		if (playerAbility)
		{
			if (controls)
				controls.SetActive (active);
			
			if (active)
			{
				// While flying, land shows only over ground; fly and sprint stay hidden either
				// way.
				if (grounds.Count > 0)
				{
					if (landButton)
						landButton.SetActive (true);
					if (flyButton)
						flyButton.SetActive (false);
					if (sprintButton)
						sprintButton.SetActive (false);
				}
				else
				{
					if (landButton)
						landButton.SetActive (false);
					if (flyButton)
						flyButton.SetActive (false);
					if (sprintButton)
						sprintButton.SetActive (false);
				}
			}
			else if (deactivators.Find (o=> o != this) != null)
			{
				if (flyButton)
					flyButton.SetActive (false);
				if (landButton)
					landButton.SetActive (false);
				if (sprintButton)
					sprintButton.SetActive (true);
			}
			else
			{
				if (flyButton)
					flyButton.SetActive (true);
				if (landButton)
					landButton.SetActive (false);
				if (sprintButton)
					sprintButton.SetActive (true);
			}
		}
	}

	public override bool CheckItem (GameObject item)
	{
		// Ground-layer items return true and are stored; an object added twice is stored twice,
		// and each UncheckItem removes one entry.
		if (item.layer == groundLayer)
		{
			grounds.Add (item);

			CheckLandButtons ();
			return true;
		}

		return false;
	}

	public override void UncheckItem (GameObject item)
	{
		base.UncheckItem (item);

		if (item.layer == groundLayer)
		{
			grounds.Remove (item);

			CheckLandButtons ();
		}
	}

	protected override void UpdateAnimator ()
	{
		base.UpdateAnimator ();

	}

	public void Up(bool up)
	{
		flyForward = up;
	}

	public void Back(bool back)
	{
		flyBackward = back;
	}

	/// <summary>
	/// Activate and Deactivate toggle the ability through its own deactivator entry.
	/// </summary>
	public void Activate()
	{
		RemoveDeactivator (this);
	}

	public void Deactivate()
	{
		AddDeactivator (this);
	}
}
