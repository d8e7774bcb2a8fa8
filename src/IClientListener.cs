/*
 * Callbacks a client receives: discovered games, allow with an int party type, deny, two
 * distributed id lists, an opponent's card and variant, and the server leaving.
 */
using System;
using System.Collections.Generic;

public interface IClientListener {
	void Discovered (List<DiscoveredGame> discovered);
	void ServerAllowed (int PartyType);
	void ServerDenied ();
	void ServerDistributed (List<String> first, List<String> second);
	void ServerMarched (String CardId, List<String> variant);
	void ServerHasLeftGame();
}
