/*
 * Declares one callback that receives the ip string of a discovered network host.
 */
using System;
using UnityEngine.Networking;

public interface PNetworkDiscoveryListener {
	void OnNetworkDiscovered(String ip);
}
