// Stand-in for Unity's Object (engine stand-in for running the game's scripts under .NET).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : objectName; }
            set
            {
                if (this is Component c && c.go != null)
                {
                    c.go.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return id;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineHost.ScheduleDestroy(obj, t);
            }
        }

        /// <summary>
        /// The empty body does nothing here, while Unity moves the object into a scene that is kept
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return EngineHost.FindAll(typeof(T)).Cast<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.FindAll(typeof(T)).Cast<T>().ToArray();
        }

        // Clones a GameObject's hierarchy (or the hierarchy holding a component) into the scene.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject source = original is Component oc ? oc.go : (GameObject)(Object)original;
            var pairs = new List<Component>();
            GameObject root = CloneTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position;
            root.transform.localRotation = rotation;
            foreach (Component c in pairs)
            {
                CopyFields(c, map[c], map);
            }
            EngineHost.LiveChanged(root, false);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<object, object> map, List<Component> pairs)
        {
            var copy = new GameObject(g.name);
            copy.activeSelf = g.activeSelf;
            copy.layer = g.layer;
            copy.tag = g.tag;
            map[g] = copy;
            map[g.transform] = copy.transform;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            copy.transform.localScale = g.transform.localScale;
            copy.transform.AttachTo(parent);
            foreach (Component c in g.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)cc).SetEnabledRaw(b.enabled);
                }
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add(c);
            }
            foreach (Transform child in g.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(GameObject), typeof(Transform)
        };

        static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine", StringComparison.Ordinal) || ns.StartsWith("Pathfinding", StringComparison.Ordinal);
        }

        // Unity's rule: engine types keep all their state; scripts keep public and [SerializeField] fields.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType))
                    {
                        continue;
                    }
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            {
                return false;
            }
            return (t.IsValueType && IsEngineType(t)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null value is returned as null, so a null field of a [Serializable] class type
            // stays null in the clone; Unity's serializer has no null for such classes and gives
            // the clone a new default instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object m) ? m : o;
            }
            Type t = v.GetType();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return na;
            }
            if (v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    nl.Add(CopyValue(item, map));
                }
                return nl;
            }
            if (t.IsValueType && IsEngineType(t))
            {
                return v;
            }
            bool plain = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
            object copy = plain ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
