// Stand-in for the Unity engine API (not Unity's code): objects, prefabs and game objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed flag makes destroyed objects compare equal to null, and each new GameObject
    /// registers itself in World.
    /// </summary>
    public class Object
    {
        // Set by Destroy; from then on the object compares equal to null.
        internal volatile bool destroyed;

        public virtual string name { get; set; } = "";

        public static Object Instantiate(Object original)
        {
            if (!(original is Prefab prefab))
            {
                throw new ArgumentException("Instantiate needs a prefab registered with Resources.AddPrefab");
            }
            // Only prefabs work, each built by its builder; Unity clones any object.
            return prefab.Builder();
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                // Compares null at once; in Unity the object stays non-null until it is destroyed
                // after the current Update loop.
                World.MarkDestroyed(go);
            }
            else
            {
                obj.destroyed = true;
            }
            World.pendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            Component component = obj as Component;
            GameObject go = component != null ? component.gameObject : obj as GameObject;
            if (go != null)
            {
                // Makes a child a root; Unity's version works only on roots and warns otherwise.
                go.transform.SetParent(null);
                go.keptOnLoad = true;
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    // A named asset holding a function that builds a new GameObject (see Resources.AddPrefab).
    public class Prefab : Object
    {
        internal Func<GameObject> Builder;

        internal Prefab(Func<GameObject> builder) => Builder = builder;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            World.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && (ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Activation sends no OnEnable, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == active)
            {
                return;
            }
            if (!value && activeInHierarchy && !destroyed)
            {
                foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>())
                {
                    World.Call(b, "OnDisable");
                }
            }
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            Transform newTransform = component as Transform;
            if (newTransform != null)
            {
                transform.MoveTo(newTransform);
                components[0] = newTransform;
                return component;
            }
            components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                World.behaviours.Add(behaviour);
                // Runs even on inactive objects; Unity delays Awake until the object is active.
                World.Call(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false);
            return found.ToArray();
        }

        // Depth first, self before children, active objects only.
        private bool Collect<T>(List<T> found, bool firstOnly)
        {
            if (destroyed || !activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    found.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.Collect(found, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing receiver is silent; Unity's default options log an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            if (destroyed || !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.destroyed)
                {
                    World.Call(b, methodName);
                }
            }
        }
    }
}
