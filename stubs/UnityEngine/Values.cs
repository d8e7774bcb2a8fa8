// Stand-in for the Unity engine API (not Unity's code): vectors, rectangles, colours and maths.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        /// <summary>
        /// Shows at most two decimals and drops trailing zeros, so (1, 0.5, 0) prints as "(1, 0.5,
        /// 0)", unlike Unity, which prints fixed decimals for each value.
        /// </summary>
        public override string ToString() => "(" + Num.Format(x) + ", " + Num.Format(y) + ", " + Num.Format(z) + ")";
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }

        // The name of a standard colour, else its four values.
        public override string ToString()
        {
            // Unity instead always prints RGBA with four fixed-decimal values, never a colour's
            // name.
            string[] names = { "white", "clear", "yellow", "black" };
            Color[] colors = { white, clear, yellow, black };
            for (int i = 0; i < names.Length; i++)
            {
                Color c = colors[i];
                if (c.r == r && c.g == g && c.b == b && c.a == a)
                {
                    return names[i];
                }
            }
            return "rgba(" + Num.Format(r) + "," + Num.Format(g) + "," + Num.Format(b) + "," + Num.Format(a) + ")";
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);

        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        public static float Floor(float f) => (float)Math.Floor(f);

        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // From min (included) to max (excluded).
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);

        /// <summary>
        /// NextDouble stays below 1, so max is never returned, unlike Unity's float Range, which
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    internal static class Num
    {
        public static string Format(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
