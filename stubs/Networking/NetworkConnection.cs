// Stand-in for the Unity networking API (a TCP connection and the main-thread message loop), written from its callers.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    // Frames: [int payload length][short msgType][payload]; a reader thread queues them for NetworkLoop.
    public class NetworkConnection
    {
        public int connectionId;
        public string address;

        private readonly TcpClient socket;
        private readonly NetworkStream stream;
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers;
        internal Action<NetworkConnection> onClosed;
        internal volatile bool stopped;
        private int closed;

        internal NetworkConnection(int id, TcpClient socket, Dictionary<short, NetworkMessageDelegate> handlers)
        {
            connectionId = id;
            this.socket = socket;
            this.handlers = handlers;
            socket.NoDelay = true;
            stream = socket.GetStream();
            address = ((IPEndPoint)socket.Client.RemoteEndPoint).Address.MapToIPv4().ToString();
        }

        internal void StartReading()
        {
            Thread thread = new Thread(ReadLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ReadLoop()
        {
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                while (true)
                {
                    int length = reader.ReadInt32();
                    short msgType = reader.ReadInt16();
                    byte[] payload = reader.ReadBytes(length);
                    if (payload.Length != length)
                    {
                        break;
                    }
                    NetworkLoop.Enqueue(this, msgType, payload);
                }
            }
            catch (Exception)
            {
                // Closed by the peer or here: the connection just ends.
            }
            Close();
        }

        // Ignored (false) once the connection is closed.
        internal bool Send(short msgType, MessageBase msg)
        {
            // Unity's NetworkConnection.Send is public; here it is internal.
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] payload = writer.ToArray();
            byte[] frame = new byte[6 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(4), msgType);
            payload.CopyTo(frame, 6);
            try
            {
                lock (stream)
                {
                    if (closed != 0)
                    {
                        return false;
                    }
                    stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        // Closed from this side: messages still queued for it are dropped.
        internal void Stop()
        {
            stopped = true;
            Close();
        }

        internal void Close()
        {
            if (Interlocked.Exchange(ref closed, 1) == 0)
            {
                socket.Close();
                if (onClosed != null)
                {
                    onClosed(this);
                }
            }
        }
    }

    public static class NetworkLoop
    {
        private static readonly Queue<Action> pending = new Queue<Action>();

        internal static void Enqueue(NetworkConnection conn, short msgType, byte[] payload)
        {
            NetworkMessage msg = new NetworkMessage();
            msg.msgType = msgType;
            msg.conn = conn;
            msg.reader = new NetworkReader(payload);
            Enqueue(() =>
            {
                NetworkMessageDelegate handler;
                if (!conn.stopped && conn.handlers.TryGetValue(msgType, out handler))
                {
                    handler(msg);
                }
            });
        }

        internal static void Enqueue(Action action)
        {
            lock (pending)
            {
                pending.Enqueue(action);
            }
        }

        // Called by the engine each frame, on the main thread: runs what the socket threads received.
        public static void Pump()
        {
            Action[] actions;
            lock (pending)
            {
                actions = pending.ToArray();
                pending.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
