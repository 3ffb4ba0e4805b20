/*
 * A static win event; WinLevel raises it only when it has subscribers.
 */
using UnityEngine.Events;

public static class GameEvents
{
    public static event UnityAction OnWinLevel;

    public static void WinLevel()
    {
        if (OnWinLevel != null)
            OnWinLevel();
    }
}
