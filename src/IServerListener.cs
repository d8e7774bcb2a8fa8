/*
 * Callbacks a server receives: a connection request with a texture and a name, a client's card and
 * variant, and the client leaving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IServerListener {
	void ConnectionRequestOfClient(Texture2D texture, String name);
	void ClientMarched(String CardId, List<String> variant);
	void HasLeftGame();
}
