/*
 * Declares one callback that hands a listener an ip string and a name.
 */
using System;
using UnityEngine;

public interface CircleImageClickListener {
	void clicked(String ip, String name);
}
