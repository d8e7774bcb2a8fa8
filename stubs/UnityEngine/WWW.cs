// Stand-in for the Unity engine API (not Unity's code): WWW, present so that callers compile; it loads nothing.
using System;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public WWW(string url) => Debug.LogWarning("WWW: no downloads here: " + url);

        public Texture2D texture => new Texture2D(1, 1);

        public void LoadImageIntoTexture(Texture2D tex)
        {
        }

        public void Dispose()
        {
        }
    }
}
