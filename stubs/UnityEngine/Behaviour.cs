// Stand-in for Unity's Behaviour and MonoBehaviour (engine stand-in for running the game's scripts under .NET).
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (go != null && go.IsLive && !destroyed)
                {
                    if (value)
                    {
                        EngineHost.Enable(this);
                    }
                    else
                    {
                        EngineHost.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }

        internal override bool IsEnabled { get { return on; } }

        internal void SetEnabledRaw(bool value)
        {
            on = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only the IEnumerator form; Unity also starts coroutines by method name and stops them by
        /// name or IEnumerator.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }
    }
}
