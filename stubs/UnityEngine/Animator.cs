// Stand-in for Unity's Animator (engine stand-in for running the game's scripts under .NET).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> triggerCounts = new Dictionary<string, int>();
        readonly HashSet<string> pendingTriggers = new HashSet<string>();

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }

        public void SetTrigger(string name)
        {
            // In Unity a transition consumes a trigger, but here it stays set until ResetTrigger.
            pendingTriggers.Add(name);
            triggerCounts[name] = GetTriggerCount(name) + 1;
        }

        public void ResetTrigger(string name) { pendingTriggers.Remove(name); }

        // Host: whether the trigger is set (not reset since), and how many times SetTrigger was called.
        public bool IsTriggerSet(string name) { return pendingTriggers.Contains(name); }
        public int GetTriggerCount(string name) { return triggerCounts.TryGetValue(name, out var n) ? n : 0; }
    }
}
