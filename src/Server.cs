/*
 * Hosts a two-player match over UNET on PNetworkManager.PORT. StartServer registers handlers for
 * four client message types. A client first asks for the server's name and avatar and then sends a
 * connection request; the sender becomes the single tracked connection, and the listener answers
 * it with AllowConnection or DenyConnection. After that, dealt cards, moves and leave notices are
 * sent to that connection, and moves and leave notices from the client are forwarded to the
 * listener. Discovery must be assigned before broadcasting or stopping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using PirraGameModel;

public class Server : MonoBehaviour
{
    /// <summary>
    /// These are the ids of messages this server receives; replies use the ids defined on Client.
    /// </summary>
    public static byte GET_SERVER_DATAS = 51;
    public static byte CONNECTION_REQUEST = 52;
    public static byte CLIENT_MARCH = 53;
    public static byte LEFT_GAME_MESSAGE = 54;

    public IServerListener Listener
    {
        get; set;
    }

    private PNetworkDiscovery discovery;
    /// <summary>
    /// Stays -1 until a request arrives, and all replies and game messages go to this single
    /// connection.
    /// </summary>
    private int connId = -1;
    private bool connectionAllowed;

    public PNetworkDiscovery Discovery {
        get { return discovery; }
        set { discovery = value; }
    }

    public void StartBroadcasting()
    {
        discovery.Initialize();
        discovery.StartAsServer();
    }

    public void StartServer()
    {        
        NetworkServer.RegisterHandler(GET_SERVER_DATAS, GetServerDatas);
        NetworkServer.RegisterHandler(CONNECTION_REQUEST, ConnectionRequest);
        NetworkServer.RegisterHandler(CLIENT_MARCH, ClientMarch);
        NetworkServer.RegisterHandler(LEFT_GAME_MESSAGE, ReceiveLeftGameMessage);

        NetworkServer.Listen(PNetworkManager.PORT);
    }

    public void ConnectionRequest(NetworkMessage msg)
    {
        Debug.Log("ConnectionRequest");
        // Once access has been granted, further requests are ignored, so a later client cannot
        // replace connId.
        if (connectionAllowed)
        {
            return;
        }

        // Each request that arrives before acceptance overwrites connId, so AllowConnection and
        // DenyConnection answer the most recent requester.
        connId = msg.conn.connectionId;

        ConnectionRequest request = msg.ReadMessage<ConnectionRequest>();

        // LoadImage replaces the 100x100 placeholder size with the PNG's own size.
        Texture2D image = new Texture2D(100, 100);
        image.LoadImage(request.Image);

        if (Listener != null)
        {
            Listener.ConnectionRequestOfClient(image, request.Name);
        }
    }

    public void GetServerDatas(NetworkMessage msg)
    {
        // A reply is sent only if the no-avatar sprite exists in Resources/menu; otherwise the
        // request gets no answer.
        if (getServerAvatar() != null)
        {
            Debug.Log("GetServerDatas: ");

            ServerDatasMessage serverDatas = new ServerDatasMessage();
            // The advertised name is the device model, and the avatar is always the no-avatar
            // sprite's texture.
            serverDatas.Name = getBroadcastName();
            serverDatas.Image = getServerAvatar().EncodeToPNG();

            NetworkServer.SendToClient(msg.conn.connectionId, Client.RECEIVER_SERVER_DATAS, serverDatas);
        }
    }

    public void AllowConnection()
    {
        Debug.Log("AllowConnection: ");
        ConnectionAccessMessage access = new ConnectionAccessMessage();
        access.Access = true;
        access.PartyType = PlayerPrefs.GetInt(GeneralFunctionsAndConstants.PARTY_TYPE_KEY);

        NetworkServer.SendToClient(connId, Client.RECEIVE_CONNECTION_REQUESTS_RESULT, access);
        connectionAllowed = true;
        
        // Stops advertising once a player has been accepted.
        discovery.StopBroadcast();
    }

    public void DenyConnection()
    {
        Debug.Log("DenyConnection: ");
        ConnectionAccessMessage deny = new ConnectionAccessMessage();
        deny.Access = false;

        NetworkServer.SendToClient(connId, Client.RECEIVE_CONNECTION_REQUESTS_RESULT, deny);
    }

    public Texture2D getServerAvatar()
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>("menu");
        Sprite avatar = null;

        // Getting no-avatar sprite
        foreach (Sprite sprite in sprites)
        {
            // The loop does not break, so if several sprites have this name the last one is used.
            if (sprite.name == "no-avatar")
            {
                avatar = sprite;
            }
        }

        if (avatar != null)
        {
            return avatar.texture;
        }

        return null;
    }

    private string getBroadcastName()
    {
        return SystemInfo.deviceModel;
    }

    public void ClientMarch(NetworkMessage msg)
    {
        MarchMessage march = msg.ReadMessage<MarchMessage>();
        if (Listener != null)
        {
            Listener.ClientMarched(march.CardId, march.variant);
        }
    }

    public void StopServer()
    {
        // Discovery is stopped before every client is disconnected and the server shuts down.
        discovery.StopBroadcast();
        NetworkServer.DisconnectAll();
        NetworkServer.Shutdown();
    }

    public void StopBroadcasting()
    {
        discovery.StopBroadcast();
    }

    public void ReceiveLeftGameMessage(NetworkMessage msg)
    {
        if (Listener != null)
        {
            Listener.HasLeftGame();
        }
    }

    public void SendLeftGameMessage()
    {
        LeftGameMessage needToSend = new LeftGameMessage();

        Debug.Log("SendLeftGameMessage");

        NetworkServer.SendToClient(connId, Client.LEFT_GAME_MESSAGE, needToSend);
    }

    public void Distribute(List<string> first, List<string> second)
    {
        CrupierDistributionMessage distribution = new CrupierDistributionMessage();
        distribution.firstPlayerCards = first;
        distribution.secondPlayerCards = second;

        // Both lists must be non-null, since the message converts each one when it is serialized.
        NetworkServer.SendToClient(connId, Client.CLIENT_DISTRIBUTION, distribution);
    }

    // Metod which is using for send client march result.
    public void March(string CardId, List<Card> variant)
    {
        MarchMessage march = new MarchMessage();
        march.CardId = CardId;

        List<string> idVariant = new List<string>();
        // A null variant is sent as an empty list, and both serialize to an empty string.
        if (variant != null)
        {
            foreach (Card card in variant)
            {
                idVariant.Add(card.Id);
            }
        }

        march.variant = idVariant;
        NetworkServer.SendToClient(connId, Client.SERVER_MARCH, march);
    }
}
