using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's screen: the progress bar with its icon, the full-screen fade and the main buttons.
/// Fades and timed bars run in real time, so they also run while the game is paused.
/// </summary>
public class UIController : MonoBehaviour
{
    static UIController instance;
    public static UIController Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<UIController>();
            return instance;
        }
    }

    public Image progressBar;
    public Image progressIcon;
    public Image fade;
    public GameObject mainButtons;

    Coroutine fadeCoroutine;
    Coroutine progressCoroutine;

    public void ResetProgressBar(Sprite sprite, float progress)
    {
        if (progressCoroutine != null)
            StopCoroutine(progressCoroutine);
        progressBar.gameObject.SetActive(true);
        ShowProgress(sprite, progress);
    }

    public void ShowProgress(Sprite sprite, float progress)
    {
        progressIcon.sprite = sprite;
        progressBar.fillAmount = progress;
    }

    public void ShowProgressBar(Sprite sprite, float from, float to, float seconds, bool hideAtEnd)
    {
        ResetProgressBar(sprite, from);
        progressCoroutine = StartCoroutine(InRealTime(seconds, t =>
        {
            progressBar.fillAmount = Mathf.Lerp(from, to, t);
            if (t == 1 && hideAtEnd)
                progressBar.gameObject.SetActive(false);
        }));
    }

    public void FadeTo(Color color, float seconds)
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        Color from = fade.color;
        fadeCoroutine = StartCoroutine(InRealTime(seconds, t => fade.color = Color.Lerp(from, color, t)));
    }

    /// <summary>
    /// Calls step each frame with the part of the seconds gone, up to 1.
    /// </summary>
    IEnumerator InRealTime(float seconds, UnityAction<float> step)
    {
        float start = Time.realtimeSinceStartup;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            t = Mathf.Clamp01((Time.realtimeSinceStartup - start) / seconds);
            step(t);
        }
    }

    public void SetMainButtons(bool show)
    {
        mainButtons.SetActive(show);
    }
}
