/*
 * Howling shortens the button cooldown by level, delays movement, plays animation and particles,
 * and refills endurance.
 */
using UnityEngine;
public class HowlAbility : ActiveAbility {
	Endurance endurance;
	MoveAbility move;

	public ParticleSystem HowlParticle;

	public override void AbilityAwake ()
	{
		base.AbilityAwake ();
		AddActivator (this);
	}

	public override void AbilityStart ()
	{
		base.AbilityStart ();
		endurance = GetAbility<Endurance>();
		move = GetAbility<MoveAbility>();
	}

	public override void Act ()
	{
		base.Act ();
		

		// Multiplier (60-5*level)/60: level 2 gives 50/60, about 0.83.
		buttonCoolDown.CD_multiplier = (60f - 5f * level) / 60f;

		move.delay += 3;
		animal.animator.SetTrigger ("howl");
		endurance.Value += 9999999f;

		if (HowlParticle != null)
			HowlParticle.Play (true);
	}
}
