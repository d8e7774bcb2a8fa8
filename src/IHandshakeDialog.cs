/*
 * Declares the OK and close button callbacks of a handshake dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IHandshakeDialog {
	void OnOkButtonClicked ();
	void OnCloseButtonClicked ();
}
