using UnityEngine;

public class CameraRig : MonoBehaviour {
	public bool hardRig;

	Transform rigReplacer;
	Transform selfTransform;
	Vector3 originRotation;

	void Awake(){
		selfTransform = transform;

		rigReplacer = new GameObject("rigReplacer").transform;
		rigReplacer.Set(selfTransform);
		rigReplacer.SetParent(selfTransform.parent);

		// The starting euler angles are kept so that the soft rig can blend the pitch back toward
		// them on every frame.
		originRotation = selfTransform.eulerAngles;

		selfTransform.SetParent(null);
	}

	void LateUpdate(){
		selfTransform.position = rigReplacer.position;
		if(hardRig) selfTransform.rotation = rigReplacer.rotation;
		else{
			float newX = Mathf.Lerp(rigReplacer.eulerAngles.x, originRotation.x, 0.5f);
			if(rigReplacer.eulerAngles.x < 180 && originRotation.x > 180)
				newX = Mathf.Lerp(rigReplacer.eulerAngles.x + 360, originRotation.x, 0.5f);
			selfTransform.rotation = Quaternion.Euler(rigReplacer.eulerAngles.Y(newX));
		}
	}
}
