using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar on screen; its fillAmount is the part of the stat shown.
/// </summary>
public class StatBar : Image
{
}
