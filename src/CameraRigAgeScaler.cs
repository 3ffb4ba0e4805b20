/*
 * Scales this object uniformly by the scale of ageAbility's current age once in Start. SetScale
 * can be called again whenever the age changes. Instance is found in the scene on first access.
 */
using UnityEngine;

public class CameraRigAgeScaler : MonoBehaviour
{
	private static CameraRigAgeScaler instance;
    public static CameraRigAgeScaler Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<CameraRigAgeScaler>();
            return instance;
        }
    }

    public AgeAbility ageAbility;
    public Transform objectToScale;

    void Start()
    {
        SetScale();
    }

    public void SetScale()
    {
        transform.localScale = Vector3.one * ageAbility.currentAge.scale;
    }
}
