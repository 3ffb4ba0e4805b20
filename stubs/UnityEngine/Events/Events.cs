// Stand-in for Unity's UnityAction and UnityEvent (engine stand-in for running the game's scripts under .NET).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.RemoveAll(l => l == call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        /// <summary>
        /// Invoke calls only the listeners added through AddListener, because this stub keeps no
        /// persistent listeners; Unity's UnityEvent also calls the listeners set up in the
        /// Inspector.
        /// </summary>
        public void Invoke()
        {
            foreach (var l in Listeners.ToArray()) l();
        }
    }
}
