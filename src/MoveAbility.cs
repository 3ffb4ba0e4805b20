/*
 * Moves a rigidbody animal from moveDirection, where x turns and z moves forward or back. Act
 * shapes the input, sets horizontal velocity and yaw, updates animator floats and banks the
 * visible model. FixedUpdate can tilt the body to match the ground found by raycasts. Update
 * starts or pauses a move sound based on the distance moved since the last frame.
 */
using UnityEngine;

public class MoveAbility : PassiveAbility {

	[Header("Move")]
	public Vector3 moveDirection;

	public bool rotateToGround;
	public LayerMask layerMask;

	public bool rotateZ;

	public bool rotationSlowsAnimation;

	public AudioClip moveSound;
	protected AudioSource moveAudioSource;

	protected Vector3 totalVelocity;

	public float moveSpeed = 1;

	public float speedMultiplyer = 1;

	public float rotateSpeed = 90;

	public float zRotateAngle = 30;
	public float zRotateOffset = 2;

	public float maxMoveBackSpeed = .3f;

	/// <summary>
	/// Cap on the y of the ground-aligned forward vector, which limits how far the nose can point
	/// up.
	/// </summary>
	public float maxUpCoefficient = 0.6f;

	public override void AbilityAwake() {
		base.AbilityAwake();
		moveAudioSource = GetComponent<AudioSource>();
		if (moveAudioSource == null)
			moveAudioSource = animal.audioSource;
	}

	protected virtual void FixedUpdate() {

		// The first ray starts 0.2 above the body and runs 10 units along its own down, so it
		// finds the surface under a tilted body. If it misses, a 100-unit ray straight down is
		// tried. On a hit, up and forward blend toward the ground normal at 8 times frame time
		// each physics step.
		if (rotateToGround) {

			RaycastHit hit;
			var ray = new Ray(animal.transform.position + animal.transform.up * .2f,
			                  -animal.transform.up);
			if (Physics.Raycast (ray, out hit, 10, layerMask, QueryTriggerInteraction.Ignore)) {
				var upp = Vector3.Lerp (animal.transform.up, hit.normal, Time.deltaTime * 8);
				var forward = Vector3.Lerp(animal.transform.forward, Vector3.Cross (animal.transform.right, hit.normal),
				                               Time.deltaTime * 8);
				if (forward.y > maxUpCoefficient) forward.y = maxUpCoefficient;

				animal.transform.LookAt (animal.transform.position + forward, upp);
				animal.transform.eulerAngles = animal.transform.eulerAngles.XY();

			} else {

				ray.direction = Vector3.down;
				if (Physics.Raycast (ray, out hit, 100, layerMask, QueryTriggerInteraction.Ignore)) {
					var upp = Vector3.Lerp (animal.transform.up, hit.normal, Time.deltaTime * 8);
					var forward = Vector3.Lerp(animal.transform.forward, Vector3.Cross (animal.transform.right, hit.normal),
					                               Time.deltaTime * 8);
					if (forward.y > maxUpCoefficient) forward.y = maxUpCoefficient;

					animal.transform.LookAt (animal.transform.position + forward, upp);
					animal.transform.eulerAngles = animal.transform.eulerAngles.XY();
				}
			}
		}
}

    float velocity;
    Vector3 lastPosition;

	protected virtual void Update() {
        if(moveSound != null)
        {
            // Speed is the distance moved over refreshTime. The sound starts above 0.8 and pauses
            // below 0.3, and between those values it keeps its state, so it does not flicker
            // around a single threshold.
            velocity = Vector3.Distance(lastPosition, animal.transform.position) / refreshTime;

            if(velocity > 0.8f)
            {
                if (!moveAudioSource.isPlaying)
                {
                    moveAudioSource.clip = moveSound;
                    moveAudioSource.volume = 10f;
                    moveAudioSource.Play();
                }
            }
            else if(velocity < 0.3f)
            {
                moveAudioSource.Pause();
            }
        }
        // lastPosition is stored after the check so the next frame measures against this one.
        if (animal != null)
        {
            lastPosition = animal.transform.position;
        }
    }

    bool moveSoundPlaying = false;

	public override void Act()
    {
		base.Act();

        // Backward input is scaled down: z = -1 with maxMoveBackSpeed 0.3 becomes -0.3. Vectors
        // longer than 1 are then normalized, so (1, 0, 1) becomes about (0.71, 0, 0.71).
        if (moveDirection.z < 0)
            moveDirection.z *= maxMoveBackSpeed;

        if (moveDirection.magnitude > 1)
            moveDirection.Normalize();

        Move();
		UpdateAnimator();
	}

	protected virtual void UpdateAnimator() {
        if (animal.animator)
        {
            // The 0.3 turning bonus is removed before blending and added back after. So while |x|
            // > 0.3, moveForward sits 0.3 above the blended value, and the blend runs at 12 times
            // frame time.
            var forward = Mathf.Lerp(animal.animator.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z * speedMultiplyer, Time.deltaTime * 12);
            animal.animator.SetFloat("moveForward", forward + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
            animal.animator.SetFloat("rotate", moveDirection.x);
            RotateModel(forward);
        }
	}

	protected virtual void Move() {
		// When the body faces upward, speed drops with its tilt as coef = 1 - angle/90, so a 30
		// degree tilt moves at two thirds speed. Only horizontal velocity is replaced; the body's
		// vertical velocity is kept.
		var coef = 1f;
		var vec = animal.transform.forward;
		if (vec.y > 0f) {
			coef = 1f - Vector3.Angle(Vector3.up, animal.transform.up)/90;
		}

		totalVelocity = animal.transform.forward.XZ().normalized * moveDirection.z * moveSpeed * speedMultiplyer * coef;
		animal.rb.velocity = totalVelocity + animal.rb.velocity.Y();

		// Yaw changes by x * rotateSpeed * refreshTime degrees; for example, x = 1, 90 and 0.02
		// give 1.8 degrees per Act.
		animal.transform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
    }

    private void RotateModel(float forward) {
        // Banks the model only while moving forward. The target roll is -zRotateAngle * forward *
        // x, raised by 360 when the current roll is above 180 so the Lerp stays in one range. The
        // roll, mapped back to -180..180, is scaled by zRotateOffset / zRotateAngle into a local
        // position offset: -30 degrees with the defaults gives -2.
        if (forward > 0 && rotateZ) {
            var model = animal.animator.transform;
            var zAngle = -zRotateAngle * forward * moveDirection.x;
            if (model.eulerAngles.z > 180)
                zAngle += 360;
            model.eulerAngles = Vector3.Lerp(model.eulerAngles, model.eulerAngles.XY(zAngle), Time.deltaTime * 4);
            var z = model.eulerAngles.z;
            if (z > 180) {
                z -= 360;
            }
            z *= zRotateOffset / zRotateAngle;

            model.localPosition = model.localPosition.YZ(z);
        }
    }

    protected override void OnActivate() {
        base.OnActivate();
        if (animal.animator) {
            animal.animator.SetInteger("moveType", 0);
        }
    }

	/// <summary>
	/// Undoes the roll and offset that RotateModel left on the model.
	/// </summary>
	protected override void OnDeactivate() {
		base.OnDeactivate();
		if(animal.animator) {
			var model = animal.animator.transform;
			model.localRotation = Quaternion.identity;
			model.localPosition = Vector3.zero;
		}
	}
}
