// Stand-in for UNet's NetworkWriter / NetworkReader: the little-endian byte format that messages travel in.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly List<byte> m_bytes = new List<byte>();

        public byte[] ToArray()
        {
            return m_bytes.ToArray();
        }

        public void Write(byte value)
        {
            m_bytes.Add(value);
        }

        public void Write(bool value)
        {
            m_bytes.Add(value ? (byte)1 : (byte)0);
        }

        public void Write(ushort value)
        {
            m_bytes.AddRange(BitConverter.GetBytes(value));
        }

        public void Write(float value)
        {
            m_bytes.AddRange(BitConverter.GetBytes(value));
        }

        // A UInt16 byte count, then UTF-8; null goes out as "".
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            // This stub accepts up to 65535 encoded bytes. UNet's writer throws
            // IndexOutOfRangeException for a string of 32768 bytes or more.
            if (bytes.Length > ushort.MaxValue)
            {
                throw new IndexOutOfRangeException("NetworkWriter.Write(string) too long: " + bytes.Length);
            }
            Write((ushort)bytes.Length);
            m_bytes.AddRange(bytes);
        }

        public void Write(Vector2 value)
        {
            Write(value.x);
            Write(value.y);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(Color32 value)
        {
            m_bytes.Add(value.r);
            m_bytes.Add(value.g);
            m_bytes.Add(value.b);
            m_bytes.Add(value.a);
        }

        // A UInt16 count, then the bytes; null counts 0; more than 65535 bytes is refused and nothing is written.
        public void WriteBytesFull(byte[] buffer)
        {
            if (buffer == null)
            {
                Write((ushort)0);
                return;
            }
            if (buffer.Length > ushort.MaxValue)
            {
                Debug.LogError("NetworkWriter WriteBytesFull: buffer of " + buffer.Length + " bytes is too large");
                return;
            }
            Write((ushort)buffer.Length);
            m_bytes.AddRange(buffer);
        }

        // Variable length: 1 byte up to 240, 2 up to 2287, 3 up to 67823, else a marker and 3 or 4 bytes.
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                Write((byte)value);
            }
            else if (value <= 2287)
            {
                Write((byte)((value - 240) / 256 + 241));
                Write((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                Write((byte)249);
                Write((byte)((value - 2288) / 256));
                Write((byte)((value - 2288) % 256));
            }
            else
            {
                bool threeBytes = value <= 0xFFFFFF;
                Write(threeBytes ? (byte)250 : (byte)251);
                for (int i = 0; i < (threeBytes ? 3 : 4); i++)
                {
                    Write((byte)(value >> (8 * i)));
                }
            }
        }
    }

    public class NetworkReader
    {
        private readonly byte[] m_bytes;
        private int m_pos;

        public NetworkReader(byte[] buffer)
        {
            m_bytes = buffer;
        }

        public byte ReadByte()
        {
            if (m_pos >= m_bytes.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range");
            }
            return m_bytes[m_pos++];
        }

        private byte[] ReadBytes(int count)
        {
            if (m_pos + count > m_bytes.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:ReadBytes out of range (" + count + ")");
            }
            byte[] result = new byte[count];
            Array.Copy(m_bytes, m_pos, result, 0, count);
            m_pos += count;
            return result;
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public ushort ReadUInt16()
        {
            return BitConverter.ToUInt16(ReadBytes(2), 0);
        }

        public float ReadSingle()
        {
            return BitConverter.ToSingle(ReadBytes(4), 0);
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes(ReadUInt16()));
        }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }

        public Color ReadColor()
        {
            return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Color32 ReadColor32()
        {
            return new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte());
        }

        // Count 0 reads back as null, as WriteBytesFull(null) wrote it.
        public byte[] ReadBytesAndSize()
        {
            ushort count = ReadUInt16();
            return count == 0 ? null : ReadBytes(count);
        }

        public uint ReadPackedUInt32()
        {
            byte first = ReadByte();
            if (first <= 240)
            {
                return first;
            }
            if (first <= 248)
            {
                return 240 + 256 * (uint)(first - 241) + ReadByte();
            }
            if (first == 249)
            {
                return 2288 + 256 * (uint)ReadByte() + ReadByte();
            }
            uint value = 0;
            for (int i = 0; i < (first == 250 ? 3 : 4); i++)
            {
                value |= (uint)ReadByte() << (8 * i);
            }
            return value;
        }
    }
}
