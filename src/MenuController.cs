/*
 * Runs the main menu. On Start it shows a banner ad and labels the menu buttons in the current
 * language, and on the first camera post-render it signs in to Google Play Games. Dialogs are
 * opened by instantiating prefabs from Resources/Prefabs under this object's parent. Language and
 * party type are toggled in PlayerPrefs and the labels are refreshed. The exit dialog reports back
 * through IInformationListener: yes quits the application, and no destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour, IInformationListener, OnAuthSuccess
{
    public GameObject menuPanel;

    public void ShowViaWifiDialog()
    {
        // Loads every asset in Resources/Prefabs on each call and instantiates each one named
        // WifiDialog.
        UnityEngine.Object[] objs = Resources.LoadAll("Prefabs");

        foreach (UnityEngine.Object obj in objs)
        {
            if (obj.name == "WifiDialog")
            {
                GameObject go = Instantiate(obj) as GameObject;
                // Placing the dialog under the menu's parent puts it in the same hierarchy as the
                // menu.
                go.transform.parent = transform.parent;
            }
        }
    }

    public void ShowSingleGameDialog()
    {
        UnityEngine.Object[] objs = Resources.LoadAll("Prefabs");

        foreach (UnityEngine.Object obj in objs)
        {
            if (obj.name == "BotDifficultyDialog")
            {
                GameObject go = Instantiate(obj) as GameObject;
                go.transform.parent = transform.parent;
            }
        }
    }

    public void ShowLearScene()
    {
        // Any stored value other than the English constant, including none, opens the Russian
        // learning scene.
        if (PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY) == PirraGameModel.GeneralFunctionsAndConstants.ENGLISH)
        {
            SceneManager.LoadScene("LearningEnglish");
        }
        else
        {
            SceneManager.LoadScene("LearningRussian");
        }
    }

    private GameObject exitDialog;
    private AdManager ad;

    // Use this for initialization
    void Start ()
    {
        // A banner and an interstitial are requested, but only the banner is shown; OnDisable
        // hides it again.
        ad = new AdManager();
        ad.RequestBanner();
        ad.RequestInterstitial();
        ad.showBanner();

        SetStrings();
    }

    /// <summary>
    /// Keeps the sign-in in OnPostRender to one run; Unity only sends OnPostRender to scripts on a
    /// camera.
    /// </summary>
    private bool authTry;

    void OnPostRender()
    {
        if (!authTry)
        {
            // Select the Google Play Games platform as our social platform implementation
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
            // Initialize and activate the platform
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            // Activate makes Play Games the implementation behind Social, which the cast of
            // Social.localUser below depends on.
            GooglePlayGames.PlayGamesPlatform.Activate();

            if (!Social.localUser.authenticated)
            {
                ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).Authenticate((bool success, string id) =>
                {
                    if (success)
                    {
                        Debug.Log("Authentication succeed...");
                    }
                    else
                    {
                        Debug.Log("Authentication is failed by some reason...");
                    }
                }
                );
            }
        }
        // Set even when the user is already authenticated, so later frames make no further
        // attempt; a failed sign-in is only logged.
        authTry = true;
    }

    public void SetStrings()
    {
        // Labels are matched by the button's GameObject name, so a renamed button keeps its old
        // text.
        Button[] buttons = menuPanel.GetComponentsInChildren<Button>();
        Debug.Log((buttons == null) + " buttons");

        foreach (Button btn in buttons)
        {
            // The label is the first Text found under each button.
            Text text = btn.GetComponentInChildren<Text>();

            switch (btn.name)
            {
                case "Play":
                    text.text = LanguageManager.Instance().getString("play");
                    break;
                case "Online":
                    text.text = LanguageManager.Instance().getString("online");
                    break;
                case "Wifi":
                    text.text = LanguageManager.Instance().getString("wifi");
                    break;
                case "Learning":
                    text.text = LanguageManager.Instance().getString("how_to_play");
                    break;
                case "Exit":
                    text.text = LanguageManager.Instance().getString("exit");
                    break;
                case "Language":

                    if (PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY) == PirraGameModel.GeneralFunctionsAndConstants.ENGLISH)
                    {
                        text.text = LanguageManager.Instance().getString("english");
                    }
                    else
                    {
                        text.text = LanguageManager.Instance().getString("russian");
                    }                    
                    break;
                case "PartyType":
                    // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install shows
                    // whichever label matches 0 against BIG_PARTY.
                    if (PlayerPrefs.GetInt(PirraGameModel.GeneralFunctionsAndConstants.PARTY_TYPE_KEY) == PirraGameModel.GeneralFunctionsAndConstants.BIG_PARTY)
                    {
                        text.text = LanguageManager.Instance().getString("big_party");
                    }
                    else
                    {
                        text.text = LanguageManager.Instance().getString("small_party");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Any stored language that is not English becomes English, so a system language such as German
    /// saved on first launch switches to English on the first tap.
    /// </summary>
    public void SwitchLanguage()
    {
        if (PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY) == PirraGameModel.GeneralFunctionsAndConstants.ENGLISH)
        {
            PlayerPrefs.SetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY, PirraGameModel.GeneralFunctionsAndConstants.RUSSIAN);
        }
        else
        {
            PlayerPrefs.SetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY, PirraGameModel.GeneralFunctionsAndConstants.ENGLISH);
        }

        // LanguageManager is updated before SetStrings so that the relabelling reads the new
        // language's strings.
        LanguageManager.Instance().SetLanguage(PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY));
        SetStrings();
    }

    public void SwitchPartyType()
    {
        // Unlike SwitchLanguage, this relabels only the first button named PartyType rather than
        // the whole menu.
        if (PlayerPrefs.GetInt(PirraGameModel.GeneralFunctionsAndConstants.PARTY_TYPE_KEY) == PirraGameModel.GeneralFunctionsAndConstants.BIG_PARTY)
        {
            PlayerPrefs.SetInt(PirraGameModel.GeneralFunctionsAndConstants.PARTY_TYPE_KEY, PirraGameModel.GeneralFunctionsAndConstants.SMALL_PARTY);
            Button[] buttons = menuPanel.GetComponentsInChildren<Button>();
            foreach (Button btn in buttons)
            {
                if (btn.name == "PartyType")
                {
                    btn.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("small_party");
                    break;
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt(PirraGameModel.GeneralFunctionsAndConstants.PARTY_TYPE_KEY, PirraGameModel.GeneralFunctionsAndConstants.BIG_PARTY);
            Button[] buttons = menuPanel.GetComponentsInChildren<Button>();
            foreach (Button btn in buttons)
            {
                if (btn.name == "PartyType")
                {
                    btn.GetComponentInChildren<Text>().text = LanguageManager.Instance().getString("big_party");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// exitDialog keeps referring to the destroyed object, which Unity's null comparison then
    /// treats as null.
    /// </summary>
    public void HideExitDialog()
    {
        if (exitDialog != null)
        {
            Destroy(exitDialog);
        }
    }

    public void OnSuccessButtonClicked()
    {
        Application.Quit();
    }

    public void OnUnsuccessButtonClicked()
    {
        HideExitDialog();
    }

    public void OnClose()
    {

    }

    void OnDisable()
    {
        // Runs whenever the menu is disabled, including when its scene is unloaded.
        ad.hideBanner();
    }

    /// <summary>
    /// Only the first prefab named InformationDialog is used. Its texts are set straight after
    /// instantiation, and this controller becomes its listener so that its buttons call back here.
    /// </summary>
    public void ShowExitDialog()
    {
        UnityEngine.Object[] objs = Resources.LoadAll("Prefabs");

        foreach (UnityEngine.Object obj in objs)
        {
            if (obj.name == "InformationDialog")
            {
                exitDialog = Instantiate(obj) as GameObject;
                InformationDailogScript script = exitDialog.GetComponent<InformationDailogScript>();
                script.SetHeader(LanguageManager.Instance().getString("information_dialog_header"));
                script.SetCenterText(LanguageManager.Instance().getString("exit_text"));
                script.SetSuccessButtonText(LanguageManager.Instance().getString("yes"));
                script.SetUnsuccessButtonText(LanguageManager.Instance().getString("no"));

                script.Listener = this;

                exitDialog.transform.parent = transform.parent;
                break;
            }
        }
    }

    public void OnAuthSuccess(string UserName)
    {

    }
}
