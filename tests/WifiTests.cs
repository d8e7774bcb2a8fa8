/*
 * Runs a WiFi game over loopback in one process and checks discovery, the connection request
 * dialog, the deal and moves in both directions, and the joiner leaving. A separate Client with
 * its own discovery component plays the joining side, and a Joiner object records each callback so
 * the test can wait on them. The second test puts a Client and a Server on one object sharing one
 * discovery component, to drive the address scan step by step. Both tests shut down the server and
 * clients in finally, so the TCP and UDP ports are free for what runs next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PirraGameController;
using PirraGameModel;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A WiFi game over loopback in one process: the host is the Game scene as Wifi -> Create
    // starts it, the joining side is the project's Client on its own object.
    public class WifiTests : EngineTest
    {
        /// <summary>
        /// Records the latest value of each client callback; Found is copied so later changes to
        /// the caller's list do not alter it.
        /// </summary>
        private class Joiner : IClientListener
        {
            public List<DiscoveredGame> Found;
            public bool Allowed;
            public List<string> First, Second;
            public string Marched;

            public void Discovered(List<DiscoveredGame> discovered) { Found = new List<DiscoveredGame>(discovered); }
            public void ServerAllowed(int partyType) { Allowed = true; }
            public void ServerDenied() { }
            public void ServerDistributed(List<string> first, List<string> second) { First = first; Second = second; }
            public void ServerMarched(string cardId, List<string> variant) { Marched = cardId; }
            public void ServerHasLeftGame() { }
        }

        /// <summary>
        /// Returns true only if a TCP connect to that loopback port succeeds.
        /// </summary>
        private static bool TcpListening(int port)
        {
            using (TcpClient probe = new TcpClient())
            {
                try
                {
                    probe.Connect(IPAddress.Loopback, port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The port counts as free when a UdpClient can bind it and close again.
        /// </summary>
        private static bool UdpPortFree(int port)
        {
            try
            {
                new UdpClient(port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void HostAndJoinerFindEachOtherPlayBothWaysAndJoinerLeaves()
        {
            StoreLanguage(GeneralFunctionsAndConstants.ENGLISH);
            // Both sides send the "menu/no-avatar" picture: one with a black dot here.
            Texture2D face = new Texture2D(100, 100);
            // A single black pixel at (10,20) marks this picture, so each side can check it
            // received this exact image.
            face.SetPixel(10, 20, Color.black);
            Resources.Add("menu/no-avatar", Sprite.Create(face, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)));
            Load("Menu");
            Press("Wifi");
            Press("Create");
            // Create records the server connection type in prefs before the Game scene runs.
            Assert.Equal(GeneralFunctionsAndConstants.SERVER, PlayerPrefs.GetInt(GeneralFunctionsAndConstants.CONNECTION_TYPE_KEY));
            GameModel host = Model(Game());
            Assert.NotNull(Engine.Find("ServerPanel"));

            GameObject joinerObject = new GameObject("Joiner");
            // The joiner object must outlive the scene change back to the Menu at the end.
            Object.DontDestroyOnLoad(joinerObject);
            Client joiner = joinerObject.AddComponent<Client>();
            joiner.Discovery = joinerObject.AddComponent<PNetworkDiscovery>();
            Joiner events = new Joiner();
            joiner.Listener = events;
            NetworkClient other = new NetworkClient();
            try
            {
                Run(0.05);
                joiner.StartBroadcasting();
                Wait(() => events.Found != null, 8, "the host found with its data");
                // Single also fails if the host were listed twice.
                DiscoveredGame found = events.Found.Single();
                Assert.Equal(Device, found.Name);
                Assert.Equal("127.0.0.1", found.Ip);
                Assert.Equal(Color.black, found.Texture.GetPixel(10, 20));

                joiner.SendRequestForConnection(found.Ip);
                Wait(() => Engine.Find("ConnectionRequestDialog") != null, 3, "the connection request dialog");
                GameObject request = Engine.Find("ConnectionRequestDialog");
                Assert.Equal(Device + " wants to join the game", Text(request, "CenterText"));
                // The dialog shows the joiner's picture with the same marked pixel.
                Assert.Equal(Color.black, request.transform.Find("Avatar").GetComponent<Image>().sprite.texture.GetPixel(10, 20));
                Press("Allow");
                Assert.Null(Engine.Find("ConnectionRequestDialog"));
                Wait(() => events.Allowed, 2, "ServerAllowed");

                Wait(() => events.First != null, 5, "the deal sent to the joiner");
                // The joiner receives both hands as ids, matching the host model's first and
                // second player.
                Assert.Equal(Ids(host.FirstPlayer.Cards), events.First);
                Assert.Equal(Ids(host.SecondPlayer.Cards), events.Second);
                Assert.Equal(6, host.SecondPlayer.Cards.Count);

                // A second device asking to join the running game gets no dialog and takes no move.
                other.RegisterHandler(MsgType.Connect, m => other.Send(Server.CONNECTION_REQUEST, new ConnectionRequest { Name = "Other", Image = face.EncodeToPNG() }));
                other.Connect(found.Ip, PNetworkManager.PORT);
                Run(0.5);
                Assert.Null(Engine.Find("ConnectionRequestDialog"));

                string hostCard = host.FirstPlayer.Cards[0].Id;
                // The host card can only be dragged once it is enabled for the host's turn.
                Wait(() => Enabled(hostCard), 5, "the host's turn");
                DragUp(hostCard);
                Wait(() => events.Marched == hostCard, 2, "the host's move at the joiner");

                string joinerCard = events.Second[0];
                // A null variant means the joiner lays the card; the host must show it on its
                // board with the matching sprite.
                joiner.March(joinerCard, null);
                Wait(() => host.BoardCards.Any(c => c.Id == joinerCard), 2, "the joiner's move at the host");
                // The joiner's hand on the host shrinks from 6 to 5.
                Assert.Equal(5, host.SecondPlayer.Cards.Count);
                Assert.Equal(joinerCard, SpriteOf(joinerCard));
                Wait(() => Enabled(host.FirstPlayer.Cards[0].Id), 3, "the host's turn again");

                joiner.SendLeftGameMessage();
                Wait(() => Engine.Find("InfoDialogWithSingleButton") != null, 2, "the left-game dialog");
                Assert.Equal(Device + " has left the game", Text(Engine.Find("InfoDialogWithSingleButton"), "CenterText"));
                Press("OK");
                Assert.NotNull(Engine.Find("MenuController"));
                // After OK returns to the Menu, the host must stop listening on its TCP port
                // within 4 s.
                Wait(() => !TcpListening(PNetworkManager.PORT), 4, "the host's server stopped");
            }
            finally
            {
                // Ports free for what runs next even when a step above failed.
                NetworkServer.Shutdown();
                other.Shutdown();
                joiner.StopClient();
                joiner.StopBroadcasting();
                Object.Destroy(joinerObject);
                // One tick lets the destroyed object and the shutdowns take effect before the port
                // check.
                Engine.Tick(0.01f);
            }
            // Fails if the finally block left the discovery socket open.
            Assert.True(UdpPortFree(47777), "the discovery port is free");
            AssertNoErrors();
        }

        // The joining side asks each found address for its game in turn, 3 s after the last was found.
        [Fact]
        public void ScanPassesARefusedAddressListsEachGameOnceAndATapEndsAnOpenQuery()
        {
            GameObject joinerObject = new GameObject("Joiner");
            Client joiner = joinerObject.AddComponent<Client>();
            joiner.Discovery = joinerObject.AddComponent<PNetworkDiscovery>();
            Joiner events = new Joiner();
            joiner.Listener = events;
            // The server shares the client's discovery component, as on a host that also scans.
            Server server = joinerObject.AddComponent<Server>();
            server.Discovery = joiner.Discovery;
            try
            {
                Run(0.05);
                // Nothing listens at this address, so the round ends with an empty list rather
                // than never calling Discovered.
                joiner.OnNetworkDiscovered("127.0.0.2");
                Wait(() => events.Found != null, 5, "the end of a round where nothing listens");
                Assert.Empty(events.Found);

                // From here a server listens, and the second round lists two games.
                server.StartServer();
                joiner.OnNetworkDiscovered("127.0.0.1");
                Wait(() => events.Found.Count == 2, 5, "the second round");
                joiner.OnNetworkDiscovered("127.0.0.3");
                Wait(() => events.Found.Count != 2, 5, "the third round");
                // The addresses are listed in the order they were found.
                Assert.Equal(new[] { "127.0.0.2", "127.0.0.1", "127.0.0.3" }, events.Found.Select(g => g.Ip));

                // A tap while a scan query waits for its answer; the late answer leaves the new connection alone.
                NetworkMessage query = null;
                // This replaces the server's handler, so the scan query stays unanswered until the
                // test answers it.
                NetworkServer.RegisterHandler(Server.GET_SERVER_DATAS, m => query = m);
                joiner.OnNetworkDiscovered("127.0.0.4");
                Wait(() => query != null, 5, "a scan query");
                joiner.SendRequestForConnection("127.0.0.1");
                Run(0.3);
                // The captured query is answered late, after the tap, by passing it to the
                // server's own handler method.
                server.GetServerDatas(query);
                Run(0.3);
                // The connection made by the tap must still reach ServerAllowed after the late
                // answer.
                server.AllowConnection();
                Wait(() => events.Allowed, 2, "ServerAllowed");
            }
            finally
            {
                NetworkServer.Shutdown();
                joiner.StopClient();
                Object.Destroy(joinerObject);
                // One tick applies the destroy and the shutdown before the error check.
                Engine.Tick(0.01f);
            }
            AssertNoErrors();
        }
    }
}
