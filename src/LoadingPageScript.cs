/*
 * Shows a loading screen for five seconds and then loads the Menu scene. On start it stores the
 * device's system language as the language preference when none is saved yet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingPageScript : MonoBehaviour
{
    private string path;
    private float timeLeft = 5.0f;

    // Use this for initialization
    void Start ()
    {
        if (PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY) == null || PlayerPrefs.GetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY) == string.Empty)
        {
            PlayerPrefs.SetString(PirraGameModel.GeneralFunctionsAndConstants.LANGUAGE_KEY, Application.systemLanguage.ToString());
        }
    }

    void Update ()
    {
        // timeLeft drops by each frame's duration, and once it is below zero the Menu scene is
        // requested.
        timeLeft -= Time.deltaTime;

        if (timeLeft < 0.0f)
        {
            SceneManager.LoadScene("Menu");
        }
    }
}
