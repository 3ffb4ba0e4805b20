using System.Collections;
using UnityEngine;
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
        progressCoroutine = StartCoroutine(ProgressCoroutine(from, to, seconds, hideAtEnd));
    }

    IEnumerator ProgressCoroutine(float from, float to, float seconds, bool hideAtEnd)
    {
        float start = Time.realtimeSinceStartup;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            t = Mathf.Clamp01((Time.realtimeSinceStartup - start) / seconds);
            progressBar.fillAmount = Mathf.Lerp(from, to, t);
        }
        if (hideAtEnd)
            progressBar.gameObject.SetActive(false);
    }

    public void FadeTo(Color color, float seconds)
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeCoroutine(fade.color, color, seconds));
    }

    IEnumerator FadeCoroutine(Color from, Color to, float seconds)
    {
        float start = Time.realtimeSinceStartup;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            t = Mathf.Clamp01((Time.realtimeSinceStartup - start) / seconds);
            fade.color = Color.Lerp(from, to, t);
        }
    }

    public void SetMainButtons(bool show)
    {
        mainButtons.SetActive(show);
    }
}
