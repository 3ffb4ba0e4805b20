using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on an ability's button: after a use the button cannot be pressed for coolDown times
/// CD_multiplier seconds.
/// </summary>
public class ButtonCoolDown : MonoBehaviour
{
    public Button button;
    public float coolDown = 60;
    public float CD_multiplier = 1;

    float readyTime;

    public void StartCoolDown()
    {
        readyTime = Time.time + coolDown * CD_multiplier;
        button.interactable = false;
    }

    void Update()
    {
        if (!button.interactable && Time.time >= readyTime)
            button.interactable = true;
    }
}
