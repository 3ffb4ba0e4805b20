// Stand-in for Unity's Component (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    /// <summary>
    /// Unity's Component also has SendMessage, TryGetComponent and Type forms of GetComponent; this
    /// stub lacks them.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool startSent;
        internal bool enabledSent;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        internal virtual bool IsEnabled { get { return true; } }

        public bool CompareTag(string tag)
        {
            return go.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
