/*
 * Finds game servers on the local network and joins one of them. Discovery reports each server
 * address through OnNetworkDiscovered. After three seconds with no new report, FixedUpdate starts
 * querying the collected addresses one at a time. Each query uses its own short-lived
 * NetworkClient, which asks for the server's name and image and is shut down on reply or
 * disconnect. When the last address is done, the listener gets the list of games.
 * SendRequestForConnection then opens a lasting connection whose handlers pass the access result,
 * card distribution, moves and leave notices to the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class Client : MonoBehaviour, PNetworkDiscoveryListener
{

    private NetworkClient client;
    /// <summary>
    /// Message type ids that the handlers below are registered under with
    /// NetworkClient.RegisterHandler.
    /// </summary>
    public static readonly byte RECEIVER_SERVER_DATAS = 100;
    public static readonly byte RECEIVE_CONNECTION_REQUESTS_RESULT = 101;
    public static readonly byte CLIENT_DISTRIBUTION = 102;
    public static readonly byte SERVER_MARCH = 103;
    public static readonly byte LEFT_GAME_MESSAGE = 104;

    private PNetworkDiscovery discovery;

    /// <summary>
    /// Server addresses in the order they were reported; serverIndex points at the next one to
    /// query.
    /// </summary>
    private List<string> ips;
    /// <summary>
    /// True while a data request is in flight, so only one server is queried at a time.
    /// </summary>
    private bool isGettingDataFromTheServer;
    /// <summary>
    /// Set when the request in flight is for the final address in ips, so the reply or failure
    /// handler ends the round instead of moving on.
    /// </summary>
    private bool isLast;
    private int serverIndex;

    private List<DiscoveredGame> discoveredGames;
    /// <summary>
    /// Result of the previous completed round, used to tell whether the listener needs a new
    /// notice.
    /// </summary>
    private List<DiscoveredGame> lastDiscovered;
    /// <summary>
    /// Chooses what OnConnected does: false asks for server data, true sends a join request.
    /// </summary>
    private bool reqForConn;

    /// <summary>
    /// Seconds since the last discovery report while ScanningMode is on.
    /// </summary>
    private float waitingTime;
    private bool ScanningMode;

    public IClientListener Listener { get; set; }
    public PNetworkDiscovery Discovery
    {
        get
        {
            return discovery;
        }

        set
        {
            discovery = value;
            // Registers this object as the discovery listener so that OnNetworkDiscovered gets
            // called.
            discovery.SetDiscoveryListener(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        ips = new List<string>();
        discoveredGames = new List<DiscoveredGame>();
    }

    public void OnNetworkDiscovered(string ip)
    {
        Debug.Log("OnNetworkDiscovered: " + ip);
        ips.Add(ip);
        // Each new address restarts the quiet period, so the query round waits until reports stop
        // arriving.
        waitingTime = 0;
        ScanningMode = true;
    }

	void FixedUpdate () {
        if (ScanningMode)
        {
            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so with a 0.02 step the 3
            // second limit is reached after 150 steps without a report.
            waitingTime += Time.deltaTime;
            if (waitingTime >= 3)
            {
                ScanningMode = false;
                getDataFromAllServers();
            }
        }
	}

    public void StartBroadcasting()
    {
        discovery.Initialize();
        discovery.StartAsClient();
    }

    public void OnConnected(NetworkMessage netMsg)
    {
        Debug.Log("Connected to server " + netMsg);
        if (!reqForConn)
        {
            RequestForServerDatas();
        }
        else if (reqForConn)
        {
            ConnectionRequest connRequest = new ConnectionRequest();
            connRequest.Name = getClientName();
            // The avatar is sent as PNG bytes inside the request.
            connRequest.Image = getClientAvatar().EncodeToPNG();
            client.Send(Server.CONNECTION_REQUEST, connRequest);
            // Reset so the Connect events of later data queries take the data path again.
            reqForConn = false;
        }
    }

    public void RequestForServerDatas()
    {
        EmptyMessage msg = new EmptyMessage();
        client.Send(Server.GET_SERVER_DATAS, msg);
    }

    public void OnReceiveServerDatas(NetworkMessage msg)
    {
        Debug.Log("OnReceiveServerDatas");
        ServerDatasMessage message = msg.ReadMessage<ServerDatasMessage>();

        DiscoveredGame discGame = new DiscoveredGame();

        discGame.Name = message.Name;

        // LoadImage replaces the 100x100 placeholder size with the size of the decoded image.
        Texture2D texture = new Texture2D(100, 100);
        texture.LoadImage(message.Image);

        discGame.Texture = texture;
        // The address comes from the connection itself, not from the message.
        discGame.Ip = msg.conn.address;

        discoveredGames.Add(discGame);

        isGettingDataFromTheServer = false;
        // Each query uses a fresh NetworkClient; clearing it here lets getDataFromAllServers
        // create the next one.
        client.Shutdown();
        client = null;

        if (isLast)
        {
            isLast = false;
            serverIndex = 0;

            if (lastDiscovered == null)
            {
                lastDiscovered = new List<DiscoveredGame>();
            }

            // The round counts as unchanged when both lists have the same length and every address
            // found now was also in the previous round. For example, previous [a, b] and now [a,
            // c] gives isSame false because c is missing, so the listener is told.
            bool isSame = true;
            if (discoveredGames.Count == lastDiscovered.Count)
            {
                foreach (DiscoveredGame game1 in discoveredGames)
                {
                    bool isFind = false;
                    foreach (DiscoveredGame game2 in lastDiscovered)
                    {
                        if (game1.Ip == game2.Ip)
                        {
                            isFind = true;
                        }
                    }
                    if (!isFind)
                    {
                        isSame = false;
                        break;
                    }
                }
            }
            else
            {
                isSame = false;
            }
            if (Listener != null && !isSame)
            {
                Listener.Discovered(discoveredGames);
            }

            // Copied into its own list, so clearing discoveredGames at the start of the next round
            // leaves it intact.
            lastDiscovered.Clear();
            lastDiscovered.AddRange(discoveredGames);
        }
        else
        {
            getDataFromAllServers();
        }
    }

    /// <summary>
    /// Registered for the Disconnect event of a data query. Like a reply, it frees the client and
    /// moves on. On the last address it tells the listener without the change check and leaves
    /// lastDiscovered as it was.
    /// </summary>
    public void OnServerDatasFailed(NetworkMessage msg)
    {
        Debug.Log("OnServerDatasFailed");
        isGettingDataFromTheServer = false;
        client.Shutdown();
        client = null;

        if (isLast)
        {
            isLast = false;
            serverIndex = 0;
            if (Listener != null)
            {
                Listener.Discovered(discoveredGames);
            }
        }
        else
        {
            getDataFromAllServers();
        }
    }

    public string getClientName()
    {
        return SystemInfo.deviceModel;
    }

    /// <summary>
    /// Loads every sprite under the Resources folder menu and returns the texture of the last one
    /// named no-avatar, or null when none has that name.
    /// </summary>
    public Texture2D getClientAvatar()
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>("menu");
        Sprite sprite = null;
        foreach (Sprite obj in sprites)
        {
            if (obj.name == "no-avatar")
            {
                sprite = obj;
            }
        }
        if (sprite != null)
        {
            return sprite.texture;
        }
        return null;
    }

    public void OnReceiveConnectionRequestResult(NetworkMessage msg)
    {
        ConnectionAccessMessage accessMessage = msg.ReadMessage<ConnectionAccessMessage>();
        if (accessMessage.Access)
        {
            // Access granted: scanning and discovery stop, and the client stays connected for the
            // game messages.
            ScanningMode = false;
            discovery.StopBroadcast();
            if (Listener != null)
            {
                Listener.ServerAllowed(accessMessage.PartyType);
            }
        }
        else
        {
            // Denied: the connection is dropped so a new request can start from scratch.
            client.Shutdown();
            client = null;
            if (Listener != null)
            {
                Listener.ServerDenied();
            }
        }
    }

    public void OnServerDistributed(NetworkMessage msg)
    {
        CrupierDistributionMessage cdm = msg.ReadMessage<CrupierDistributionMessage>();

        if (Listener != null)
        {
            Listener.ServerDistributed(cdm.firstPlayerCards, cdm.secondPlayerCards);
        }

    }

    public void ServerMarch(NetworkMessage msg)
    {
        MarchMessage message = msg.ReadMessage<MarchMessage>();
        Debug.Log("privet: " + message.CardId);
        if (Listener != null)
        {
            Listener.ServerMarched(message.CardId, message.variant);
        }
    }

    public void StopClient()
    {
        // Returns at once when no client exists, so it can be called in any state.
        if (client == null)
        {
            return;
        }
        client.Disconnect();
        client.Shutdown();
        client = null;
    }

    /// <summary>
    /// Starts the query of the next address, doing nothing while one is in flight or after the
    /// last. With ips [a, b], the first call queries a with isLast false and serverIndex becomes 1.
    /// The reply from a calls back here, and b is queried with isLast true and serverIndex 2. The
    /// reply from b ends the round and sets serverIndex back to 0.
    /// </summary>
    void getDataFromAllServers()
    {
        if (!isGettingDataFromTheServer && serverIndex < ips.Count)
        {
            if (serverIndex == 0)
            {
                // A new round starts from an empty list.
                discoveredGames.Clear();
            }
            isLast = serverIndex == ips.Count - 1;
            client = new NetworkClient();
            client.RegisterHandler(MsgType.Connect, OnConnected);
            client.RegisterHandler(MsgType.Disconnect, OnServerDatasFailed);
            client.RegisterHandler(RECEIVER_SERVER_DATAS, OnReceiveServerDatas);
            client.Connect(ips[serverIndex], PNetworkManager.PORT);
            isGettingDataFromTheServer = true;
            serverIndex++;
        }
    }

    public void SendRequestForConnection(string ip)
    {
        Debug.Log("setConnection()");
        // Drops any data query in flight and resets the round, so a later scan begins at the first
        // address.
        StopClient();
        isGettingDataFromTheServer = false;
        serverIndex = 0;
        client = new NetworkClient();
        client.RegisterHandler(MsgType.Connect, OnConnected);
        client.RegisterHandler(RECEIVE_CONNECTION_REQUESTS_RESULT, OnReceiveConnectionRequestResult);
        client.RegisterHandler(CLIENT_DISTRIBUTION, OnServerDistributed);
        client.RegisterHandler(SERVER_MARCH, ServerMarch);
        client.RegisterHandler(LEFT_GAME_MESSAGE, ReceiveLeftGameMessage);
        client.Connect(ip, PNetworkManager.PORT);
        // Read by OnConnected when the connection completes, which makes it send the join request.
        reqForConn = true;
    }

    public void ReceiveLeftGameMessage(NetworkMessage msg)
    {
        if (Listener != null)
        {
            Listener.ServerHasLeftGame();
        }
    }

    public void SendLeftGameMessage()
    {
        LeftGameMessage msg = new LeftGameMessage();
        client.Send(Server.LEFT_GAME_MESSAGE, msg);
    }

    public void StopBroadcasting()
    {
        discovery.StopBroadcast();
    }

    /// <summary>
    /// Sends a move as the card id plus the ids of the variant cards, with an empty list when
    /// variant is null.
    /// </summary>
    public void March(string CardId, List<PirraGameModel.Card> variant)
    {
        MarchMessage message = new MarchMessage();
        message.CardId = CardId;
        List<string> cardVariant = new List<string>();
        if (variant != null)
        {
            foreach (PirraGameModel.Card c in variant)
            {
                cardVariant.Add(c.Id);
            }
        }
        message.variant = cardVariant;
        client.Send(Server.CLIENT_MARCH, message);
    }
}
