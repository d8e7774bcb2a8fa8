/*
 * Shows a circular crop of an avatar texture on this object's SpriteRenderer. On Start it uses the
 * signed-in social user's image and passes the user name to the assigned listener; otherwise it
 * crops the sprite already on the renderer. SetImage builds a new sprite from the texture that
 * CalculateTexture returns. The coroutine loadImageFromUrl downloads pixels into the shown
 * sprite's texture before handing it to SetImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GoogleAuthCircleImage : MonoBehaviour
{
    public Text text;

    private Texture2D image;
    private string name;

    public OnAuthSuccess Listener
    {
        set { listener = value; }
        get { return listener; }
    }

    private OnAuthSuccess listener;

    void Awake()
    {
        Debug.Log("Mouse up");
    }

    // Use this for initialization
    void Start ()
    {
        // Listener is only checked here, so it must be set before Start runs for the callback to
        // fire.
        if (Social.localUser.authenticated)
        {
            SetImage(Social.localUser.image);
            if (listener != null)
            {
                listener.OnAuthSuccess(Social.localUser.userName);
            }
        }
        else
        {
            SetImage(GetComponent<SpriteRenderer>().sprite.texture);
        }
    }

    public void SetImage(Texture2D texture)
    {
        if (texture != null)
        {
            // Radius and centre x are half the width and centre y is half the height, so a 192x192
            // texture gives a circle of radius 96 centred at (96, 96).
            Sprite sprite = Sprite.Create(CalculateTexture(texture.height, texture.width, texture.width / 2, texture.width / 2, texture.height / 2, texture), new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            GetComponent<SpriteRenderer>().sprite = sprite;
        }
        else
        {
            Debug.Log("test: " + (texture == null) + " " + (image == null));
        }
    }

    private IEnumerator loadImageFromUrl(string url)
    {
        Debug.Log("loadImageFromUrl: " + url);

        WWW www = new WWW(url);

        yield return www;

        // The download is loaded into the texture of the sprite currently shown, overwriting it in
        // place.
        image = GetComponent<SpriteRenderer>().sprite.texture;

        Debug.Log(www.texture.width + " ***** width");

        www.LoadImageIntoTexture(image);
        www.Dispose();
        www = null;

        if (image == null)
        {
            Debug.Log("texture is null ... ");
        }
        else
        {
            SetImage(image);
        }
    }

    private void OnMouseUp()
    {
    }

    /// <summary>
    /// Builds a w by h texture in which each pixel of the 2r square around (cx, cy) is copied from
    /// sourceTex if it lies within r of the centre, and made transparent otherwise.
    /// </summary>
    private Texture2D CalculateTexture(int h, int w, float r, float cx, float cy, Texture2D sourceTex)
    {
        Texture2D destTex = new Texture2D(w, h);
        // The loops cover cx-r up to cx+r; subtracting the square's corner shifts it to the
        // destination origin, so for width 100, x runs 0 to 99.
        for (var x = (int)(cx - r); x < cx + r; ++x)
        {
            for (var y = (int)(cy - r); y < cy + r; ++y)
            {
                float dx = x - cx;
                float dy = y - cy;
                float dist = Mathf.Sqrt(dx * dx + dy * dy);
                // With r = 50 and centre (50, 50), pixel (0, 0) is about 70.7 away and becomes
                // clear, while (50, 10) at distance 40 is copied.
                if (dist <= r)
                {
                    destTex.SetPixel(x - (int)(cx - r), y - (int)(cy - r), sourceTex.GetPixel(x, y));
                }
                else
                {
                    destTex.SetPixel(x - (int)(cx - r), y - (int)(cy - r), Color.clear);
                }
            }
        }
        // Apply uploads the SetPixel changes; without it the sprite would not show the new pixels.
        destTex.Apply();
        return destTex;
    }
}
