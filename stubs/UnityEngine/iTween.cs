// Stand-in for the iTween animation API (not its code): linear moves and scales, then an oncomplete message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class iTween
{
    public enum EaseType
    {
        linear,
        easeInOutExpo
    }

    private class Tween
    {
        public GameObject target;
        public bool scale;
        public float? x;
        public float? y;
        public float delay;
        public float time = 1;
        public float elapsed;
        public bool running;
        public bool done;
        public Vector3 from;
        public string oncomplete;
        public GameObject oncompletetarget;
    }

    private static readonly List<Tween> tweens = new List<Tween>();

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    // Keys x, y, time, delay, easetype (moves are linear), oncomplete, oncompletetarget; z is kept.
    public static void MoveTo(GameObject target, Hashtable args) => Add(target, args, false);

    // Keys x, y, time, delay.
    public static void ScaleTo(GameObject target, Hashtable args) => Add(target, args, true);

    /// <summary>
    /// Keys not read below, such as z or easetype, are ignored, where iTween honours them.
    /// </summary>
    private static void Add(GameObject target, Hashtable args, bool scale)
    {
        Tween tween = new Tween();
        tween.target = target;
        tween.scale = scale;
        tween.x = Number(args["x"]);
        tween.y = Number(args["y"]);
        tween.delay = Number(args["delay"]) ?? 0;
        tween.time = Number(args["time"]) ?? 1;
        tween.oncomplete = args["oncomplete"] as string;
        tween.oncompletetarget = (args["oncompletetarget"] as GameObject) ?? target;
        tweens.Add(tween);
    }

    private static float? Number(object value) => value == null ? (float?)null : Convert.ToSingle(value, CultureInfo.InvariantCulture);

    // Called by the engine once a frame, after Update. A tween that starts running
    // replaces the running tweens of the same kind on its object.
    internal static void Advance(float deltaTime)
    {
        foreach (Tween tween in tweens.ToArray())
        {
            if (tween.done)
            {
                continue;
            }
            if (tween.target == null)
            {
                tween.done = true;
                continue;
            }
            tween.elapsed += deltaTime;
            if (tween.elapsed < tween.delay)
            {
                continue;
            }
            Transform transform = tween.target.transform;
            if (!tween.running)
            {
                foreach (Tween other in tweens)
                {
                    if (other.running && other.target == tween.target && other.scale == tween.scale)
                    {
                        other.done = true;
                    }
                }
                tween.running = true;
                tween.from = tween.scale ? transform.localScale : transform.position;
            }
            // Progress is linear whatever easetype was given, unlike iTween, whose default ease is
            // easeOutExpo.
            float progress = tween.time <= 0 ? 1 : Math.Min(1, (tween.elapsed - tween.delay) / tween.time);
            Vector3 value = tween.scale ? transform.localScale : transform.position;
            value.x = tween.x.HasValue ? tween.from.x + (tween.x.Value - tween.from.x) * progress : value.x;
            value.y = tween.y.HasValue ? tween.from.y + (tween.y.Value - tween.from.y) * progress : value.y;
            if (tween.scale)
            {
                transform.localScale = value;
            }
            else
            {
                transform.position = value;
            }
            if (progress >= 1)
            {
                tween.done = true;
                if (tween.oncomplete != null && tween.oncompletetarget != null)
                {
                    tween.oncompletetarget.SendMessage(tween.oncomplete);
                }
            }
        }
        tweens.RemoveAll(t => t.done);
    }
}
