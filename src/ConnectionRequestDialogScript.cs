/*
 * Dialog for a player who asks to join. SetName and SetTexture show who is asking. Start localizes
 * the Allow and Deny captions and sends each press to Listener, which makes the decision.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionRequestDialogScript : MonoBehaviour
{
    public Image Avatar;

    public Text CenterText;

    public Button AllowButton;

    public Button DenyButton;

    private ConnectionRequestDialogListener listener;

    public ConnectionRequestDialogListener Listener
    {
        set { listener = value; }
        get { return listener; }
    }

    // Use this for initialization
    void Start ()
    {
        AllowButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("allow");
        DenyButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("deny");

        AllowButton.onClick.AddListener(() =>
        {
            // Listener is read when the button is clicked, so it may be set after Start. A click
            // with no listener does nothing.
            if (listener != null)
            {
                listener.Allow();
            }
        });

        DenyButton.onClick.AddListener(() =>
        {
            if (listener != null)
            {
                listener.Deny();
            }
        });
    }

    public void SetName(string name)
    {
        // The caption is the name, a space, then the localized phrase. Example: "Bot" gives "Bot
        // wants to join the game" in English.
        CenterText.text = name + " " + LanguageManager.Instance().getString("wants_to_join");
    }

    public void SetTexture(Texture2D texture)
    {
        // The sprite uses the whole texture, with a centred pivot.
        Avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
