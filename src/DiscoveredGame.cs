/*
 * Holds what the client learns about one found server: its name, its address as seen on the
 * connection, and its image decoded into a texture.
 */
using UnityEngine;

public class DiscoveredGame
{

    private string name;
    private string ip;
    private Texture2D texture;

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            name = value;
        }
    }

    public string Ip
    {
        get
        {
            return ip;
        }

        set
        {
            ip = value;
        }
    }

    public Texture2D Texture
    {
        get
        {
            return texture;
        }

        set
        {
            texture = value;
        }
    }
}
