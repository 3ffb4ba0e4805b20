// Stand-in for Unity's ScriptableObject (engine stand-in for running the game's scripts under .NET).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.Send(so, "Awake");
            EngineHost.Send(so, "OnEnable");
            return so;
        }
    }
}
