/*
 * Controls a one-button info panel: the OK button's click is forwarded through
 * IInfoWithSingleButton to the listener, and SetName fills the centre text with a name followed by
 * the localized "has_left_game" string.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoWithSingleButtonScript : MonoBehaviour
{
    public interface IInfoWithSingleButton
    {
        void ButtonClicked();
    }

    public Text CenterText;
    public Button OkButton;

    private IInfoWithSingleButton listener;

    public IInfoWithSingleButton Listener
    {
        set { this.listener = value; }
        get { return listener; }
    }

    // Use this for initialization
    void Start ()
    {
        // The lambda goes through click(), which reads the listener field on each click, so a
        // listener set after Start is still used.
        OkButton.onClick.AddListener(() =>
        {
            click();
        });
    }

    void click()
    {
        if (listener != null)
        {
            listener.ButtonClicked();
        }
    }

    public void Close()
    {
        Destroy(transform.gameObject);
    }

    public void SetName(string name)
    {
        CenterText.text = name + " " + LanguageManager.Instance().getString("has_left_game");
    }
}
