// Stand-in for the main-thread dispatcher script (not its code): other threads hand coroutines to the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static volatile UnityMainThreadDispatcher instance;
    private readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();

    // Any thread.
    public static UnityMainThreadDispatcher Instance()
    {
        UnityMainThreadDispatcher current = instance;
        if (ReferenceEquals(current, null) || current.destroyed)
        {
            throw new Exception("No UnityMainThreadDispatcher in the scene");
        }
        return current;
    }

    // Any thread: the routine runs as a coroutine on the main thread in the next Update.
    public void Enqueue(IEnumerator action)
    {
        lock (queue)
        {
            queue.Enqueue(action);
        }
    }

    // The first dispatcher stays across scene loads; a later one removes itself.
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        IEnumerator[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (IEnumerator action in actions)
        {
            StartCoroutine(action);
        }
    }

    void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
