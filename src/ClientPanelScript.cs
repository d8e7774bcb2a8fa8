/*
 * Drives the panel shown while searching for servers: it shows the player's avatar cropped to a
 * circle, fills the labels from LanguageManager, and makes the cancel button load the Menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class ClientPanelScript : MonoBehaviour
{

    public Image image;
    public Button btn;
    public Text text;

    // Use this for initialization
    void Start()
    {
        Texture2D avatar = image.sprite.texture;


        // The authenticated social user's picture replaces the default image when one is
        // available.
        if (Social.localUser.authenticated && Social.localUser.image != null)
        {
            avatar = Social.localUser.image;
        }
            // Radius and centre x are half the width, and centre y is half the height, all from
            // integer division.
            Sprite sprite = Sprite.Create(CalculateTexture(avatar.height, avatar.width, avatar.width / 2, avatar.width / 2, avatar.height / 2, avatar),
                                                          new Rect(0, 0, avatar.width, avatar.height),
                                                          new Vector2(0.5f, 0.5f));


        image.sprite = sprite;
        btn.onClick.AddListener(() => { backToMenu(); });

        SetLanguage();
    }

    private void SetLanguage()
    {
        btn.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("cancel");
        text.text = LanguageManager.Instance().getString("tap_on_found_server");
    }

    public void backToMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Copies the square of side 2r around (cx, cy) into a new w by h texture, keeping pixels
    /// within r of the centre and making the rest transparent. For a 100x100 source, r, cx and cy
    /// are 50, so x and y run from 0 to 99. The corner (0, 0) lies about 70.7 away and becomes
    /// clear, while (50, 10) lies 40 away and is kept.
    /// </summary>
    private Texture2D CalculateTexture(int h, int w, float r, float cx, float cy, Texture2D sourceTex)
    {
        Texture2D newTexture = new Texture2D(w, h);

        for (int x = (int)(cx - r); x < cx + r; x++)
        {
            for (int y = (int)(cy - r); y < cy + r; y++)
            {
                float dx = x - cx;
                float dy = y - cy;

                float distance = Mathf.Sqrt(dx * dx + dy * dy);

                if (distance <= r)
                {
                    newTexture.SetPixel(x - (int)(cx - r), y - (int)(cy - r), sourceTex.GetPixel(x, y));
                }
                else
                    newTexture.SetPixel(x - (int)(cx - r), y - (int)(cy - r), Color.clear);
            }
        }

        // Apply uploads the set pixels to the texture; without it the changes do not show.
        newTexture.Apply();

        return newTexture;
    }
}
