// Stand-in for the Unity networking API (the server side over TCP), written from its callers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Serves clients over plain TCP, with a background thread accepting sockets and handing each
    /// to a NetworkConnection that removes itself when closed, whereas the Unity networking layer
    /// it imitates sends over UDP through its own transport.
    /// </summary>
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
        private static TcpListener listener;
        private static int nextId = 1;

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        // TCP on all IPv4 addresses.
        public static bool Listen(int port)
        {
            if (listener != null)
            {
                return true;
            }
            TcpListener current = new TcpListener(IPAddress.Any, port);
            try
            {
                current.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                current.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("NetworkServer.Listen(" + port + "): " + e.Message);
                return false;
            }
            listener = current;
            Thread thread = new Thread(() => AcceptLoop(current));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        private static void AcceptLoop(TcpListener current)
        {
            try
            {
                while (true)
                {
                    TcpClient socket = current.AcceptTcpClient();
                    lock (connections)
                    {
                        if (listener != current)
                        {
                            socket.Close();
                            return;
                        }
                        NetworkConnection conn = new NetworkConnection(nextId++, socket, handlers);
                        conn.onClosed = Remove;
                        connections[conn.connectionId] = conn;
                        conn.StartReading();
                    }
                }
            }
            catch (Exception)
            {
                // Stopped by Shutdown.
            }
        }

        private static void Remove(NetworkConnection conn)
        {
            lock (connections)
            {
                connections.Remove(conn.connectionId);
            }
        }

        // A missing or closed connection is ignored.
        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn;
            lock (connections)
            {
                connections.TryGetValue(connectionId, out conn);
            }
            return conn != null && conn.Send(msgType, msg);
        }

        public static void DisconnectAll()
        {
            List<NetworkConnection> all;
            lock (connections)
            {
                all = new List<NetworkConnection>(connections.Values);
            }
            foreach (NetworkConnection conn in all)
            {
                conn.Stop();
            }
        }

        // Closes everything, frees the port and forgets the handlers.
        public static void Shutdown()
        {
            lock (connections)
            {
                if (listener != null)
                {
                    listener.Stop();
                    listener = null;
                }
            }
            DisconnectAll();
            handlers.Clear();
        }
    }
}
