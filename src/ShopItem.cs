using UnityEngine;

/// <summary>
/// An item of the shop shown on screen.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public void OnStart()
    {
        gameObject.SetActive(true);
    }
}
