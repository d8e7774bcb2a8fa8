// Stand-in for the Unity engine API (not Unity's code): components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components delegate to their GameObject, and coroutines run as enumerator stacks stepped
    /// once a frame.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            World.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    // A running coroutine: a stack of enumerators; a yielded enumerator runs nested,
    // any other yielded value (null included) waits one frame.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Finished => stack.Count == 0 || owner.destroyed;

        // Runs to the next yield; a coroutine resumes at most once a frame.
        internal void Step()
        {
            lastFrame = World.frame;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    // Unity yield instructions such as WaitForSeconds are not enumerators, so they
                    // wait only one frame here.
                    IEnumerator nested = top.Current as IEnumerator;
                    if (nested == null)
                    {
                        return;
                    }
                    stack.Push(nested);
                }
            }
            catch (Exception e)
            {
                stack.Clear();
                Debug.LogError(e);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        // World position; moving a parent does not move its children.
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (!ReferenceEquals(newParent, null))
            {
                newParent.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only direct children by name; Unity's Find also takes slash-separated paths.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.name == childName && !child.destroyed)
                {
                    return child;
                }
            }
            return null;
        }

        // Hands this transform's place, values and children to its replacement.
        internal void MoveTo(Transform other)
        {
            other.position = position;
            other.localScale = localScale;
            other.parentTransform = parentTransform;
            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = other;
            }
            foreach (Transform child in children)
            {
                child.parentTransform = other;
                other.children.Add(child);
            }
            children.Clear();
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect { get; set; }
    }

    public class Canvas : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object; Unity instead picks one tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in World.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the point unchanged; Unity projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 point) => point;
    }

    public class Renderer : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Vector3 scale = transform.localScale;
                // Size stays in texture pixels around the position, whereas Unity divides by
                // pixels per unit and applies the pivot.
                Vector3 size = new Vector3(sprite.rect.width * Math.Abs(scale.x), sprite.rect.height * Math.Abs(scale.y), 0);
                return new Bounds(transform.position, size);
            }
        }
    }
}
