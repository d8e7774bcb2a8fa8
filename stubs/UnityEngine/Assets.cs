// Stand-in for the Unity engine API (not Unity's code): assets -- Resources, Sprite, Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    // Assets are registered by the project's start under a path like "Prefabs/ResultDialog".
    public static class Resources
    {
        /// <summary>
        /// Only assets added through Add or AddPrefab are found, unlike Unity, which loads them
        /// from Resources folders in the build.
        /// </summary>
        private static readonly List<string> paths = new List<string>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string path, Object asset)
        {
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            if (!assets.ContainsKey(path))
            {
                paths.Add(path);
            }
            assets[path] = asset;
        }

        public static void AddPrefab(string path, Func<GameObject> builder) => Add(path, new Prefab(builder));

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        // The assets directly in that folder, in the order they were added.
        public static Object[] LoadAll(string folder) => LoadAll<Object>(folder);

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            List<T> found = new List<T>();
            foreach (string path in paths)
            {
                int slash = path.LastIndexOf('/');
                string pathFolder = slash < 0 ? "" : path.Substring(0, slash);
                T asset = assets[path] as T;
                if (pathFolder == folder.Trim('/') && asset != null)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored, unlike Unity, which stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            return sprite;
        }
    }

    // Pixels are stored row by row from the bottom row up, as the engine counts them.
    public class Texture2D : Object
    {
        private Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) => Resize(width, height);

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
            {
                return Color.clear;
            }
            // Unity clamps or repeats by the texture's wrap mode; this stub always clamps.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// Empty here, as pixels are read straight from the array; Unity's Apply uploads changes to
        /// the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads only PNG, whereas Unity's LoadImage also accepts JPG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception e)
            {
                Debug.LogWarning("LoadImage: not a PNG: " + e.Message);
                return false;
            }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            }
            return true;
        }

        private static byte ToByte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
    }
}
