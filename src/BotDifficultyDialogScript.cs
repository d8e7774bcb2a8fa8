/*
 * Dialog that asks for the bot's difficulty. Start localizes the header and button captions and
 * wires each level button to StartGame. StartGame saves single-player mode and the chosen level to
 * PlayerPrefs, then loads the Game scene. The close button only removes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using PirraGameModel;

public class BotDifficultyDialogScript : MonoBehaviour
{
    public Text Header;

    public Button EasyButton;

    public Button NormalButton;

    public Button HardButton;

    public Button CloseButton;

    // Use this for initialization
    void Start ()
    {
        Header.text = LanguageManager.Instance().getString("bot_difficulty");
        EasyButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("easy");
        NormalButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("normal");
        HardButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("hard");

        EasyButton.onClick.AddListener(() =>
        {
            StartGame(GeneralFunctionsAndConstants.EASY);
        });

        NormalButton.onClick.AddListener(() =>
        {
            StartGame(GeneralFunctionsAndConstants.NORMAL);
        });

        HardButton.onClick.AddListener(() =>
        {
            StartGame(GeneralFunctionsAndConstants.HARD);
        });

        CloseButton.onClick.AddListener(() =>
        {
            Close();
        });
    }

    void StartGame(int difficulty)
    {
        // Both values are stored before LoadScene, so they are already saved when the Game scene
        // loads.
        PlayerPrefs.SetInt(GeneralFunctionsAndConstants.PLAYER_TYPE_KEY, GeneralFunctionsAndConstants.SINGLE);
        PlayerPrefs.SetInt(GeneralFunctionsAndConstants.BOT_DIFFICULTY_KEY, difficulty);
        SceneManager.LoadScene("Game");
    }

    public void Close()
    {
        // Deactivating hides the dialog at once, because Destroy only takes effect at the end of
        // the current frame.
        transform.gameObject.SetActive(false);
        Destroy(transform.gameObject);
    }
}
