using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the bots of the scene and the waypoints they wander between.
/// </summary>
public class BotManager : MonoBehaviour
{
    static BotManager instance;
    public static BotManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<BotManager>();
            return instance;
        }
    }

    public List<Bot> bots = new List<Bot>();
    public Transform[] wayPoints;
}
