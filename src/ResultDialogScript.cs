/*
 * Dialog shown for a pause, the end of a round or the end of a game. The caller sets both players,
 * their Results and Listener, then calls Pause, EndParty or EndGame. Each of these fills the texts
 * from LanguageManager and getCurrentPoint and stores a mode. The left button reports that mode to
 * Listener, and the close button removes the dialog before calling OnClose.
 */
using UnityEngine;
using UnityEngine.UI;

using PirraGameModel;

public class ResultDialogScript : MonoBehaviour
{
    // Modes of the left button, as IResultDialog.OnLeftButtonClicked reads them.
    private const int EXIT_MODE = 2;
    private const int NEXT_PARTY_MODE = 3;
    private const int NEW_GAME_MODE = 4;

    public Text Header;

    public Text FirstPlayerText;

    public Text SecondPlayerText;

    public Button LeftButton;

    public Button CloseButton;

    /// <summary>
    /// Set only by Show. A left click before Pause, EndParty or EndGame reports 0.
    /// </summary>
    private int mode;

    private Player firstPlayer;

    public Player FirstPlayer
    {
        set { firstPlayer = value; }
        get { return firstPlayer; }
    }

    private Player secondPlayer;

    public Player SecondPlayer
    {
        set { secondPlayer = value; }
        get { return secondPlayer; }
    }

    private Result firstPlayerResult;

    public Result FirstPlayerResult
    {
        set { firstPlayerResult = value; }
        get { return firstPlayerResult; }
    }

    private Result secondPlayerResult;

    public Result SecondPlayerResult
    {
        set { secondPlayerResult = value; }
        get { return secondPlayerResult; }
    }

    private IResultDialog listener;

    public IResultDialog Listener
    {
        set { listener = value; }
        get { return listener; }
    }

    // Use this for initialization
    void Start ()
    {
        LeftButton.onClick.AddListener(() =>
        {
            LeftButtonHandler();
        });

        CloseButton.onClick.AddListener(() =>
        {
            CloseButtonHandler();
        });
    }

    void LeftButtonHandler()
    {
        if (listener != null)
        {
            listener.OnLeftButtonClicked(mode);
        }
    }

    void CloseButtonHandler()
    {
        // Close runs before OnClose, so the listener sees the dialog already inactive. The Destroy
        // itself completes at the end of the frame.
        Close();

        if (listener != null)
        {
            listener.OnClose();
        }
    }

    public void Close()
    {
        transform.gameObject.SetActive(false);
        Destroy(transform.gameObject);
    }

    public void Pause()
    {
        Show("pause", EXIT_MODE, "exit");
    }

    public void EndParty()
    {
        Show("end_of_party", NEXT_PARTY_MODE, "next_party");
    }

    public void EndGame()
    {
        Show("end_of_game", NEW_GAME_MODE, "new_game");
    }

    /// <summary>
    /// Both players and both Results are read without null checks, so they must be set before any
    /// of the three public show methods runs.
    /// </summary>
    private void Show(string headerKey, int mode, string buttonKey)
    {
        this.mode = mode;
        Header.text = LanguageManager.Instance().getString(headerKey);
        // Each line is the player's name, a colon and a space, then the current points. Example: a
        // player named Bot whose getCurrentPoint gives 7 shows "Bot: 7".
        FirstPlayerText.text = firstPlayer.Name + ": " + firstPlayerResult.getCurrentPoint();
        SecondPlayerText.text = secondPlayer.Name + ": " + secondPlayerResult.getCurrentPoint();
        LeftButton.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString(buttonKey);
    }
}
