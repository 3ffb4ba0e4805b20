using UnityEngine;

/// <summary>
/// The animal the player lives as.
/// </summary>
public class Player : Animal
{
    static Player instance;
    public static Player Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<Player>();
            return instance;
        }
    }
}
