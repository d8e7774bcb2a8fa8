// Stand-in for the Unity engine API (not Unity's code): the player loop that runs frames, and the scene's bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Everything in the scene, in creation order. Main thread only.
    internal static class World
    {
        /// <summary>
        /// World keeps the scene's objects, behaviours, coroutines and pending destroys, and
        /// Engine.Tick runs one frame over them; the Host methods find objects by name and fake
        /// clicks, taps and drags.
        /// </summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static string pendingScene;
        internal static int frame;

        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // A parameterless method of that name on the class or a base class, public or private.
        private static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo method;
            if (!messages.TryGetValue((type, name), out method))
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        // Calls the message if the behaviour has it; an IEnumerator result runs as a coroutine.
        internal static void Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), name);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(behaviour.GetType().Name + "." + name + ": " + e.InnerException);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        internal static bool IsLive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // OnDisable (when it was active) and OnDestroy, then out of the scene.
        private static void Remove(Component c, bool wasActive)
        {
            // Destroyed objects compare equal to null: test types with 'is' here.
            if (!(c is MonoBehaviour b))
            {
                return;
            }
            if (wasActive && b.enabled)
            {
                Call(b, "OnDisable");
            }
            // Called even for objects that were never active, whereas Unity sends OnDestroy only
            // to objects that have been active.
            Call(b, "OnDestroy");
            behaviours.Remove(b);
        }

        private static void Remove(GameObject go)
        {
            if (!objects.Remove(go))
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                Remove(c, wasActive);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Remove(child.gameObject);
            }
            go.transform.SetParent(null);
        }

        internal static void FinishDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    if (obj is GameObject go)
                    {
                        Remove(go);
                    }
                    else if (obj is Component c && c.gameObject.components.Remove(c))
                    {
                        Remove(c, c.gameObject.activeInHierarchy);
                    }
                }
            }
        }

        internal static void LoadPendingScene()
        {
            string name = pendingScene;
            if (name == null)
            {
                return;
            }
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.keptOnLoad && ReferenceEquals(go.transform.parent, null))
                {
                    MarkDestroyed(go);
                    pendingDestroys.Add(go);
                }
            }
            FinishDestroys();
            try
            {
                // Scenes are built by a delegate registered in SceneManager.scenes rather than
                // loaded from the build.
                SceneManager.scenes[name]();
            }
            catch (Exception e)
            {
                Debug.LogError("Scene " + name + ": " + e);
            }
        }
    }
}

namespace UnityEngine.Host
{
    // The engine's player: runs frames and passes typed input to the scene.
    public static class Engine
    {
        public static bool QuitRequested { get; set; }

        // One frame: scene load, network, Start, FixedUpdate, Update, tweens, coroutines, OnPostRender, destroys.
        public static void Tick(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            World.frame++;
            World.LoadPendingScene();
            try
            {
                Networking.NetworkLoop.Pump();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            foreach (MonoBehaviour b in World.behaviours.ToArray())
            {
                if (!b.started && World.IsLive(b))
                {
                    b.started = true;
                    World.Call(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per Tick, whereas Unity runs it zero or more times a
            // frame to keep a fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            // Unity would call LateUpdate after Update; this loop never sends it.
            global::iTween.Advance(deltaTime);
            foreach (Coroutine coroutine in World.coroutines.ToArray())
            {
                if (!coroutine.Finished && coroutine.lastFrame < World.frame)
                {
                    coroutine.Step();
                }
            }
            World.coroutines.RemoveAll(c => c.Finished);
            // Sent to every live behaviour, whereas Unity sends OnPostRender only to scripts on a
            // camera's GameObject.
            Broadcast("OnPostRender");
            World.FinishDestroys();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in World.behaviours.ToArray())
            {
                if (b.started && World.IsLive(b))
                {
                    World.Call(b, message);
                }
            }
        }

        // The newest active GameObject of that name, or null.
        public static GameObject Find(string name)
        {
            for (int i = World.objects.Count - 1; i >= 0; i--)
            {
                GameObject go = World.objects[i];
                if (go.name == name && !go.destroyed && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static bool Click(string buttonName)
        {
            for (int i = World.objects.Count - 1; i >= 0; i--)
            {
                GameObject go = World.objects[i];
                UI.Button button = go.GetComponent<UI.Button>();
                if (go.name == buttonName && button != null && button.enabled && go.activeInHierarchy)
                {
                    button.onClick.Invoke();
                    return true;
                }
            }
            return false;
        }

        public static bool Tap(string name)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                return false;
            }
            // Unity sends mouse events only to an object under the pointer with a collider; here
            // the object is chosen by name.
            Input.mousePosition = go.transform.position;
            go.SendMessage("OnMouseDown");
            go.SendMessage("OnMouseUp");
            return true;
        }

        public static bool Drag(string name, float x, float y)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                return false;
            }
            Input.mousePosition = go.transform.position;
            go.SendMessage("OnMouseDown");
            Input.mousePosition = new Vector3(x, y, go.transform.position.z);
            go.SendMessage("OnMouseDrag");
            go.SendMessage("OnMouseUp");
            return true;
        }

        // One line per active GameObject, indented by depth: name, [Text "..."], [Button "label"],
        // [Image sprite], [Sprite name colour], (x,y).
        public static string Describe()
        {
            StringBuilder text = new StringBuilder();
            foreach (GameObject go in World.objects)
            {
                if (ReferenceEquals(go.transform.parent, null))
                {
                    Describe(go, 0, text);
                }
            }
            return text.ToString();
        }

        private static void Describe(GameObject go, int depth, StringBuilder text)
        {
            if (go.destroyed || !go.activeSelf)
            {
                return;
            }
            text.Append(new string(' ', depth * 2)).Append(go.name);
            foreach (Component c in go.components)
            {
                if (c is UI.Text)
                {
                    text.Append(" [Text " + Quote(((UI.Text)c).text) + "]");
                }
                else if (c is UI.Button)
                {
                    UI.Text label = go.GetComponentInChildren<UI.Text>();
                    text.Append(" [Button " + Quote(label != null ? label.text : "") + "]");
                }
                else if (c is UI.Image)
                {
                    text.Append(" [Image " + SpriteName(((UI.Image)c).sprite) + "]");
                }
                else if (c is SpriteRenderer)
                {
                    SpriteRenderer r = (SpriteRenderer)c;
                    text.Append(" [Sprite " + SpriteName(r.sprite) + " " + r.color + "]");
                }
            }
            Vector3 p = go.transform.position;
            text.Append(" (" + Num.Format(p.x) + "," + Num.Format(p.y) + ")\n");
            foreach (Transform child in go.transform.children)
            {
                Describe(child.gameObject, depth + 1, text);
            }
        }

        private static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

        private static string SpriteName(Sprite sprite)
        {
            if (sprite == null)
            {
                return "none";
            }
            return sprite.name == "" ? "unnamed" : sprite.name;
        }
    }
}
