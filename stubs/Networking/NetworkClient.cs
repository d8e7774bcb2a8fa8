// Stand-in for the Unity networking API (the client side over TCP), written from its callers.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private static int nextId;

        private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private readonly object connLock = new object();
        private NetworkConnection connection;
        private bool shutDown;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        // Connects in the background; once connected the MsgType.Connect handler gets a message. A failed
        // connect, or a connection closed by the other end, gives the MsgType.Disconnect handler one.
        public void Connect(string ip, int port)
        {
            Thread thread = new Thread(() => ConnectNow(ip, port));
            thread.IsBackground = true;
            thread.Start();
        }

        private void ConnectNow(string ip, int port)
        {
            // Connects over a plain TCP socket, unlike Unity's networking, whose NetworkClient
            // runs over its own UDP-based transport.
            TcpClient socket = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                socket.Connect(ip, port);
                lock (connLock)
                {
                    if (shutDown)
                    {
                        socket.Close();
                        return;
                    }
                    connection = new NetworkConnection(Interlocked.Increment(ref nextId), socket, handlers);
                    connection.onClosed = conn => NetworkLoop.Enqueue(conn, MsgType.Disconnect, new byte[0]);
                    NetworkLoop.Enqueue(connection, MsgType.Connect, new byte[0]);
                    connection.StartReading();
                }
            }
            catch (Exception e)
            {
                socket.Close();
                Debug.Log("NetworkClient: could not connect to " + ip + ":" + port + ": " + e.Message);
                NetworkLoop.Enqueue(() =>
                {
                    NetworkMessageDelegate handler;
                    if (handlers.TryGetValue(MsgType.Disconnect, out handler))
                    {
                        handler(new NetworkMessage());
                    }
                });
            }
        }

        // Ignored when not connected or when the connection is closed.
        public bool Send(short msgType, MessageBase msg)
        {
            NetworkConnection conn;
            lock (connLock)
            {
                conn = connection;
            }
            return conn != null && conn.Send(msgType, msg);
        }

        public void Disconnect()
        {
            lock (connLock)
            {
                if (connection != null)
                {
                    connection.Stop();
                }
            }
        }

        public void Shutdown()
        {
            lock (connLock)
            {
                shutDown = true;
            }
            Disconnect();
            handlers.Clear();
        }
    }
}
