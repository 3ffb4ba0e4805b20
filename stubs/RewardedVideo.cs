// Stand-in for the game's rewarded-video ad service: no ad is shown; Show() plays no video and
// rewards at once by invoking onShow.
using UnityEngine;
using UnityEngine.Events;

public class RewardedVideo : MonoBehaviour
{
    public UnityEvent onShow = new UnityEvent();
    public int rewardType;

    public void Show()
    {
        onShow.Invoke();
    }
}
