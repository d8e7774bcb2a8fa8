/*
 * A clickable circle for one found player. setName keeps the name and shows it, setTexture sets
 * the picture, and a mouse release passes Ip and the stored name to Listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleImageScript : MonoBehaviour
{
    public Text NameText;

    private string ip;

    public string Ip
    {
        set { ip = value; }
        get { return ip; }
    }

    private string playerName;

    private CircleImageClickListener listener;

    public CircleImageClickListener Listener
    {
        set { listener = value; }
        get { return listener; }
    }

    public void setName(string name)
    {
        playerName = name;
        NameText.text = name;
    }

    public void setTexture(Texture2D texture)
    {
        // The sprite covers the whole texture, with its pivot at the centre.
        GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    void OnMouseUp()
    {
        // With no listener set, a click is ignored.
        if (listener != null)
        {
            listener.clicked(ip, playerName);
        }
    }
}
