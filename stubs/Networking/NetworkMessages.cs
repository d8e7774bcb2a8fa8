// Stand-in for the Unity networking API (messages and their wire format), written from its callers.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        /// <summary>
        /// Strings are written with BinaryWriter's 7-bit length prefix and byte arrays with a
        /// four-byte length. These bytes need not match Unity's own NetworkWriter; only the
        /// NetworkReader below is built to read them.
        /// </summary>
        public void Write(string value)
        {
            writer.Write(value ?? string.Empty);
        }

        public void Write(bool value)
        {
            writer.Write(value);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }

        // A length (-1 for null), then the bytes.
        public void WriteBytesFull(byte[] buffer)
        {
            if (buffer == null)
            {
                writer.Write(-1);
                return;
            }
            writer.Write(buffer.Length);
            writer.Write(buffer);
        }

        public byte[] ToArray()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0]), Encoding.UTF8);
        }

        public string ReadString()
        {
            return reader.ReadString();
        }

        public bool ReadBoolean()
        {
            return reader.ReadBoolean();
        }

        public int ReadInt32()
        {
            return reader.ReadInt32();
        }

        public byte[] ReadBytesAndSize()
        {
            int count = reader.ReadInt32();
            if (count < 0)
            {
                return null;
            }
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException();
            }
            return bytes;
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }
}
