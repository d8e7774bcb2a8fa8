/*
 * Runs the Wi-Fi play dialog. Start sets the header and the Create and Join labels from
 * LanguageManager and wires the buttons: Create and Join store the chosen mode in PlayerPrefs and
 * load the Game scene, and Close removes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using PirraGameModel;

public class WifiDialogScript : MonoBehaviour
{
    public Text Header;

    public Button CreateButton;

    public Button JoinButton;

    public Button CloseButton;

    // Use this for initialization
    void Start ()
    {
        Header.text = LanguageManager.Instance().getString("wifi");
        // GetComponentInChildren finds the child Text that Scenes.AddButton puts under each
        // button.
        CreateButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("create");
        JoinButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("join");

        CreateButton.onClick.AddListener(() =>
        {
            StartGame(GeneralFunctionsAndConstants.SERVER);
        });

        JoinButton.onClick.AddListener(() =>
        {
            StartGame(GeneralFunctionsAndConstants.CLIENT);
        });

        CloseButton.onClick.AddListener(() =>
        {
            Close();
        });
    }

    void StartGame(int connectionType)
    {
        // Both keys are written before LoadScene: Create stores SERVER and Join stores CLIENT.
        PlayerPrefs.SetInt(GeneralFunctionsAndConstants.PLAYER_TYPE_KEY, GeneralFunctionsAndConstants.BY_WIFI);
        PlayerPrefs.SetInt(GeneralFunctionsAndConstants.CONNECTION_TYPE_KEY, connectionType);
        SceneManager.LoadScene("Game");
    }

    public void Close()
    {
        // Hides the dialog at once, because Destroy only removes the object at the end of the
        // frame.
        transform.gameObject.SetActive(false);
        Destroy(transform.gameObject);
    }
}
