/*
 * Swings a door about its z axis when a collider on the TriggerCollider layer enters while the
 * door is closed, then closes it again on its own. The state runs Closed, Opening, Open, Closing,
 * then Closed, and each timed stage lasts openingTime seconds from timeMark. The direction comes
 * from which way the entering Animal faces relative to the door's right axis, and closing turns
 * back the opposite way.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    DoorOpeningSide side = DoorOpeningSide.Positive;
    DoorState state = DoorState.Closed;
    public float timeMark;

    [Range(30f, 120f)]
    public float openingAngle = 90f;
    public float openingTime = 1f;

    static float GetAngleDelta(float totalAngle, float totalTime)
    {
        // Spreads totalAngle over the frames that fit in totalTime at the current frame time. For
        // 90 degrees over 1 s with 0.02 s frames, that is 90 / 50 = 1.8 degrees per frame.
        return totalAngle / (totalTime / Time.deltaTime);
    }

    void Update()
    {
        var angleDelta = new Vector3(0, 0, GetAngleDelta(openingAngle, openingTime));

        switch (state)
        {
            case DoorState.Opening:
                angleDelta *= SideToAngleSign();
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + angleDelta);
                if ((Time.time - timeMark) >= openingTime)
                {
                    state = DoorState.Open;
                    timeMark = Time.time;
                }
                break;
            case DoorState.Closing:
                angleDelta *= -1 * SideToAngleSign();
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + angleDelta);
                // Closing reuses the timeMark set when Open began closing, so it also lasts
                // openingTime.
                if ((Time.time - timeMark) >= openingTime)
                {
                    state = DoorState.Closed;
                }
                break;
            // The door stays open for openingTime seconds before closing starts.
            case DoorState.Open:
                if ((Time.time - timeMark) >= openingTime)
                {
                    state = DoorState.Closing;
                    timeMark = Time.time;
                }
                break;
        }
    }

    DoorOpeningSide GetSide(Collider other)
    {
        // A non-negative dot product means the Animal, found on the collider's parents, faces
        // along the door's right axis.
        var isPositive = Vector3.Dot(other.gameObject.GetComponentInParent<Animal>().transform.forward, transform.right) >= 0;
        if (isPositive)
            return DoorOpeningSide.Positive;
        return DoorOpeningSide.Negative;
    }

    int SideToAngleSign()
    {
        if (side == DoorOpeningSide.Positive)
            return 1;
        return -1;
    }

    void OnTriggerEnter(Collider other)
    {
        // Triggers while opening, open or closing are ignored, so side stays fixed for a whole
        // cycle.
        if (other.gameObject.layer == LayerMask.NameToLayer("TriggerCollider") && state == DoorState.Closed)
        {
            side = GetSide(other);
            state = DoorState.Opening;
            timeMark = Time.time;
        }
    }
}
