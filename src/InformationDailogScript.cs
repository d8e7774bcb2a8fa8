/*
 * Drives a dialog with a header, centre text and success, unsuccess and close buttons, each
 * forwarded to an IInformationListener set through Listener. Callers fill the texts with the
 * setters after instantiating it. CloseButtonHandler and Close both hide and destroy the dialog,
 * but only the close button path notifies the listener through OnClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformationDailogScript : MonoBehaviour
{
    public Button SuccessButton;

    public Button UnsuccessButton;

    public Text Header;

    public Text CenterText;

    public Button CloseButton;

    private IInformationListener listener;

    public IInformationListener Listener
    {
        set { listener = value; }
        get { return listener; }
    }

    // Use this for initialization
    void Start ()
    {
        // Handlers are attached in Start, so clicks reach the listener only after the object has
        // started; with no listener each click does nothing.
        SuccessButton.onClick.AddListener(() =>
        {
            SuccessButtonHandler();
        });

        UnsuccessButton.onClick.AddListener(() =>
        {
            UnsuccessButtonHandler();
        });

        CloseButton.onClick.AddListener(() =>
        {
            CloseButtonHandler();
        });
    }

    void SuccessButtonHandler()
    {
        if (listener != null)
        {
            listener.OnSuccessButtonClicked();
        }
    }

    void UnsuccessButtonHandler()
    {
        if (listener != null)
        {
            listener.OnUnsuccessButtonClicked();
        }
    }

    public void CloseButtonHandler()
    {
        // Deactivating first hides the dialog at once, since Destroy only takes effect at the end
        // of the frame.
        transform.gameObject.SetActive(false);
        Destroy(transform.gameObject);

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

    public void SetHeader(string header)
    {
        this.Header.text = header;
    }

    public void SetCenterText(string CenterText)
    {
        this.CenterText.text = CenterText;
    }

    public void SetSuccessButtonText(string Text)
    {
        // Writes to the first Text found under the button, which serves as its label.
        SuccessButton.GetComponentInChildren<Text>().text = Text;
    }

    public void SetUnsuccessButtonText(string Text)
    {
        UnsuccessButton.GetComponentInChildren<Text>().text = Text;
    }
}
