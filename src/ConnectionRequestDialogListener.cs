/*
 * Declares two callbacks, Allow and Deny, that answer a connection request dialog.
 */
using UnityEngine;

public interface ConnectionRequestDialogListener {
	void Allow();
	void Deny();
}
