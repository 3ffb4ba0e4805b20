/*
 * Turns pointer drags on a UI area into a per-frame look vector. PointerDown and Drag are event
 * handlers that add up how far the pointer moved since its last point. Update scales that sum into
 * currentVector, then clears it, so each frame holds only that frame's drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlsPanel : MonoBehaviour
{
	private static ControlsPanel instance;
    public static ControlsPanel Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<ControlsPanel>();
			return instance;
		}
	}

    public bool active { get; private set; }
    public Vector3 currentVector;
    public Transform moveTarget;
    public Transform moveTargetX;
    private Vector2 deltaVector2;
    private Vector2 lastPoint;
    public float multiplier = 5;

    public void PointerDown(BaseEventData eventData)
    {
        PointerEventData ped = eventData as PointerEventData;
        lastPoint = ped.position;
        active = true;
    }

    public void Drag(BaseEventData eventData)
    {
        PointerEventData ped = eventData as PointerEventData;
        // This is the old point minus the new one, so dragging right or up gives negative
        // components.
        deltaVector2 += lastPoint - ped.position;
        lastPoint = ped.position;
        active = true;
    }

    public void PointerExit(BaseEventData eventData)
    {
        active = false;
        currentVector = Vector3.zero;
    }

    public void Update()
    {
        // For example, a 108-pixel drag on a 1080-pixel-high screen with multiplier 5 gives 0.5.
        currentVector = multiplier * deltaVector2 / Screen.height;
        deltaVector2 = Vector2.zero;
    }
}
