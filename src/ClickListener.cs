/*
 * Declares a parameterless click callback for any listener to implement.
 */
using UnityEngine;

public interface ClickListener {
	void clicked();
}
