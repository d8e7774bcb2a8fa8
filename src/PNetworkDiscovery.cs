/*
 * Extends Unity's NetworkDiscovery to report each distinct broadcasting host to a
 * PNetworkDiscoveryListener. Sender addresses are cached so that repeated broadcasts from the same
 * host are ignored until ClearCache is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using PirraGameModel;

public class PNetworkDiscovery : NetworkDiscovery
{
    private PNetworkDiscoveryListener listener;

    private List<string> ipAddresses = new List<string>();

    public void StartDiscoverying()
    {
        Initialize();
        StartAsClient();
    }

    public void StartBroadcasting()
    {
        Initialize();
        StartAsServer();
    }

    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        // Broadcasts that arrive while no listener is set are neither cached nor reported, so that
        // host can still be reported later.
        if(listener != null)
        {
            string ipAddr = fromAddress.Substring("::ffff:".Length);

            bool contains = false;
            foreach(string ip in ipAddresses)
            {
                if (ip == ipAddr)
                {
                    contains = true;
                    break;
                }
            }

            // Only the first broadcast from an address reaches the listener.
            if(!contains)
            {
                ipAddresses.Add(ipAddr);
                listener.OnNetworkDiscovered(ipAddr);
            }
        }
    }

    public void ClearCache()
    {
        ipAddresses.Clear();
    }

    public void SetDiscoveryListener(PNetworkDiscoveryListener listener)
    {
        this.listener = listener;
    }
}
