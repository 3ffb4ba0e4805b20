/*
 * Turns two camera rig transforms from the control panel's vector, or eases them back to rest
 * while the animal moves.
 */
using UnityEngine;

public class RotateCamAbility : PassiveAbility {

	public Transform camRigX;
	public Transform camRigY;

    MoveAbility moveAbility;

    public override void AbilityStart() {
		base.AbilityStart();
        moveAbility = GetAbility<MoveAbility>();
    }

    public override void Act(){
        if (ControlsPanel.Instance == null)
			return;
        var forwardAxis = moveAbility.moveDirection.z;
		
		// Manual rotation applies while the panel is active or forward input is within 0.1.
		// camRigY pitches by the vector's y and camRigX yaws by its negated x; otherwise both rigs
		// lerp to identity at 8 times frame time.
		if (ControlsPanel.Instance.active || Mathf.Abs (forwardAxis) <= 0.1f) {
			var camPos = ControlsPanel.Instance.currentVector;
			camRigY.Rotate(camPos.y, 0, 0);
			camRigX.Rotate(0, -camPos.x, 0);

		} else {

			camRigX.localRotation = Quaternion.Lerp (camRigX.localRotation, Quaternion.identity, Time.deltaTime * 8);
			camRigY.localRotation = Quaternion.Lerp (camRigY.localRotation, Quaternion.identity, Time.deltaTime * 8);
		}

	}
}
