/*
 * Shows the client or the server panel according to Type, with a localized waiting text on the
 * server panel.
 */
using UnityEngine;
using UnityEngine.UI;

using PirraGameModel;

public class ConnectionScript : MonoBehaviour
{
    public GameObject ClientPanel;

    public GameObject ServerPanel;

    public Text ServerText;

    private int type;

    // GeneralFunctionsAndConstants.CLIENT shows the client panel, SERVER the server panel.
    public int Type
    {
        set
        {
            type = value;
            // Any value other than CLIENT or SERVER hides both panels.
            ClientPanel.SetActive(type == GeneralFunctionsAndConstants.CLIENT);
            ServerPanel.SetActive(type == GeneralFunctionsAndConstants.SERVER);
        }
        get { return type; }
    }

    // Use this for initialization
    void Start ()
    {
        ServerText.text = LanguageManager.Instance().getString("waiting_for_player");
    }
}
