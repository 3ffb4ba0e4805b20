// Stand-in for Unity's Application and NetworkReachability (engine stand-in for running the game's scripts under .NET).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        [Obsolete("Use SceneManager.GetActiveScene().buildIndex")]
        public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }

        public static void ResetState() { internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }
}
