// Stand-in for Unity's GameObject (engine stand-in for running the game's scripts under .NET).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.Register(this);
        }

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Active in the scene (not part of a prefab asset, not destroyed): receives messages.
        internal bool IsLive
        {
            get { return !destroyed && activeInHierarchy && !transform.root.gameObject.isPrefab; }
        }

        public void SetActive(bool value)
        {
            if (value != activeSelf)
            {
                bool was = IsLive;
                activeSelf = value;
                EngineHost.LiveChanged(this, was);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineHost.Register(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added here; Unity also adds the
                // attribute's m_Type1 and m_Type2, which this stub ignores.
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            // There is no DisallowMultipleComponent check, so a second copy is added; Unity
            // refuses it and returns null.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (IsLive)
            {
                EngineHost.Enable(c);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        // Depth first, self first; inactive objects (and so their children) skipped unless asked.
        bool Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.Collect(list, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
