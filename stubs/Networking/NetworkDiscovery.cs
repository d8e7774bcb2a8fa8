// Stand-in for the Unity networking API (LAN discovery over UDP), written from its callers.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    // The server sends broadcastData about once a second to env BROADCAST_ADDRESS (default 127.0.0.1),
    // port 47777; the client listens on that port and gets OnReceivedBroadcast on the main thread.
    public class NetworkDiscovery : MonoBehaviour
    {
        /// <summary>
        /// The port is fixed here, while Unity's NetworkDiscovery has a settable broadcastPort,
        /// 47777 by default.
        /// </summary>
        private const int Port = 47777;

        public string broadcastData = "HELLO";

        private UdpClient udp;
        private ManualResetEvent stopEvent;

        /// <summary>
        /// Does no setup and always returns true, unlike Unity's, which readies the transport and
        /// the broadcast data and can fail.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        public bool StartAsServer()
        {
            if (udp != null)
            {
                return false;
            }
            string address = Environment.GetEnvironmentVariable("BROADCAST_ADDRESS");
            if (string.IsNullOrEmpty(address))
            {
                address = "127.0.0.1";
            }
            // Unity's discovery broadcasts to the local network; here the packets go to this one
            // address only.
            IPEndPoint target = new IPEndPoint(IPAddress.Parse(address), Port);
            UdpClient sender = new UdpClient(AddressFamily.InterNetwork);
            sender.EnableBroadcast = true;
            udp = sender;
            ManualResetEvent stop = new ManualResetEvent(false);
            stopEvent = stop;
            byte[] data = Encoding.UTF8.GetBytes(broadcastData ?? string.Empty);
            StartThread(() =>
            {
                do
                {
                    try
                    {
                        sender.Send(data, data.Length, target);
                    }
                    catch (Exception)
                    {
                        // Nobody listening, or closed by StopBroadcast.
                    }
                }
                while (!stop.WaitOne(1000));
            });
            return true;
        }

        public bool StartAsClient()
        {
            if (udp != null)
            {
                return false;
            }
            UdpClient listening = new UdpClient(AddressFamily.InterNetwork);
            listening.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try
            {
                listening.Client.Bind(new IPEndPoint(IPAddress.Any, Port));
            }
            catch (Exception e)
            {
                listening.Close();
                Debug.LogError("NetworkDiscovery.StartAsClient: " + e.Message);
                return false;
            }
            udp = listening;
            StartThread(() => Receive(listening));
            return true;
        }

        private void Receive(UdpClient listening)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = listening.Receive(ref from);
                }
                catch (Exception)
                {
                    return;
                }
                string fromAddress = "::ffff:" + from.Address.MapToIPv4();
                string text = Encoding.UTF8.GetString(data);
                NetworkLoop.Enqueue(() =>
                {
                    if (udp == listening)
                    {
                        OnReceivedBroadcast(fromAddress, text);
                    }
                });
            }
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        // Stops sending or listening; a no-op when neither runs.
        public void StopBroadcast()
        {
            if (stopEvent != null)
            {
                stopEvent.Set();
                stopEvent = null;
            }
            if (udp != null)
            {
                udp.Close();
                udp = null;
            }
        }

        protected virtual void OnDestroy()
        {
            StopBroadcast();
        }

        private static void StartThread(ThreadStart work)
        {
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
