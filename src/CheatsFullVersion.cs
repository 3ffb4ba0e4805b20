/*
 * Unlocks cheat controls after a tap pattern when BuildSettings.cheats is on. Update passes each
 * primary-button press to CheckCheatCode until the cheats are active. CheckCheatCode counts taps
 * that alternate between the left and right quarters of the screen, each within timeBetweenTap
 * seconds of the previous one; a wrong side or a slow tap resets the count. On the tenth tap it
 * shows the assigned cheat objects and stops listening if both buttons or the container are set.
 * Otherwise it adds 10000 money and counting starts over.
 */
using UnityEngine;

public class CheatsFullVersion : MonoBehaviour
{
    private int taps;
    private int screenLeftEdge, screenRightEdge, heightScreen;

    private bool isCheatsActivated;

    public float timeBetweenTap = 3;
    private float lastTapTime = -1;

    public GameObject AddMoneyButton;
    public GameObject ClearDataButton;

    public GameObject CheatsContainer;

    private void Awake()
    {
        // The edges are computed once, so a later resolution or orientation change keeps the old
        // quarters.
        screenLeftEdge = Screen.width / 4;
        screenRightEdge = screenLeftEdge*3;
        heightScreen = Screen.height;
        isCheatsActivated = false;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !isCheatsActivated && BuildSettings.cheats)
        {
            CheckCheatCode(Input.mousePosition, Time.realtimeSinceStartup);
        }
    }

    void CheckCheatCode(Vector3 mousePos, float curTime)
    {
        taps++;
        // The first tap starts the clock, so its own time check passes with a zero gap.
        if (taps == 1)
        {
            lastTapTime = curTime;
        }
        // Odd-numbered taps must land left of screenLeftEdge and even ones right of
        // screenRightEdge. On a 1000-pixel-wide screen that means x < 250, then x > 750, and so
        // on.
        if (taps % 2 == 1)
        {
            if (mousePos.x < screenLeftEdge && curTime - lastTapTime <= timeBetweenTap)
            {
                lastTapTime = curTime;
            }
            else
            {
                taps = 0;
            }
        }
        else if (mousePos.x > screenRightEdge && curTime - lastTapTime <= timeBetweenTap)
        {
            lastTapTime = curTime;
        }
        else
        {
            taps = 0;
        }

        // Ten valid taps means five left-right pairs in a row.
        if (taps >= 10)
        {
            // Only AddMoneyButton without ClearDataButton and without the container falls through
            // to the money branch.
            if (AddMoneyButton && ClearDataButton || CheatsContainer)
            {
                if (AddMoneyButton)
                {
                    AddMoneyButton.SetActive(true);
                }

                if (ClearDataButton)
                {
                    ClearDataButton.SetActive(true);
                }
                
                if (CheatsContainer)
                {
                    CheatsContainer.SetActive(true);
                }
                
                isCheatsActivated = true;
            }
            else
            {
                if (eslrqLhtkPv4284Nm5090X2391.GameManager.Instance)
                    eslrqLhtkPv4284Nm5090X2391.GameManager.Instance.AddMoney(10000);
            }
            taps = 0;
        }
    }
}
