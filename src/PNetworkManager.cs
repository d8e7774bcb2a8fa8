/*
 * Holds the scene's discovery, client and server components and wires them together. On Start the
 * client and the server both get the same PNetworkDiscovery, and the other methods pass
 * broadcasting and listener setup on to them. PORT is the port the server listens on.
 */
using UnityEngine;
using UnityEngine.Networking;

using PirraGameModel;

public class PNetworkManager : MonoBehaviour
{
    public static readonly int PORT = 8906;

    public PNetworkDiscovery discovery;
    public Client client;
    public Server server;

    public Client Client {
         get { return client; }
    }

    public Server Server {
        get { return server; }
    }

	// Use this for initialization
	void Start ()
    {
        // Start must run before any broadcasting through the client or the server, since they use
        // the discovery assigned here.
        client.Discovery = discovery;
        server.Discovery = discovery;
	}

    public void StartBroadcastingServer(){
        server.StartBroadcasting();
    }

    public void StartBroadcastingClient()
    {
        client.StartBroadcasting();
    }

    public void StopBroadcastingServer()
    {
        server.StopBroadcasting();
    }

    public void StopBroadcastingClient()
    {
        client.StopBroadcasting();
    }

    public void SetListeners(IServerListener serverListener, IClientListener clientListener)
    {
        server.Listener = serverListener;
        client.Listener = clientListener;
    }
}
