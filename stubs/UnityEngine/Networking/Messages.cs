// Stand-in for UNet's message types: MessageBase, NetworkMessage, MsgType and the NetworkSystem messages.
using System;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    /// <summary>
    /// Lacks Unity's channelId field.
    /// </summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public T ReadMessage<T>() where T : MessageBase, new()
        {
            T message = new T();
            message.Deserialize(reader);
            return message;
        }
    }

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
    }

    /// <summary>
    /// Only three of Unity's NetworkError values are defined in this stub.
    /// </summary>
    public enum NetworkError
    {
        Ok = 0,
        Timeout = 6,
        DNSFailure = 11
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    // The body of a MsgType.Error message.
    public class ErrorMessage : MessageBase
    {
        public int errorCode;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write((ushort)errorCode);
        }

        public override void Deserialize(NetworkReader reader)
        {
            errorCode = reader.ReadUInt16();
        }
    }
}
