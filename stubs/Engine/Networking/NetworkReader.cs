// Stand-in for UNet's NetworkReader: reads what NetworkWriter wrote, in its layout.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        const int MaxStringLength = 32768;

        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer)
        {
            this.buffer = buffer;
        }

        byte ReadByte()
        {
            if (position >= buffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader: read past the end (" + buffer.Length + " bytes)");
            }
            return buffer[position++];
        }

        uint ReadUInt32()
        {
            uint value = ReadByte();
            value |= (uint)ReadByte() << 8;
            value |= (uint)ReadByte() << 16;
            value |= (uint)ReadByte() << 24;
            return value;
        }

        public string ReadString()
        {
            ushort count = ReadUInt16();
            if (count == 0)
            {
                return "";
            }
            if (count >= MaxStringLength || position + count > buffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader: bad string length " + count);
            }
            string value = Encoding.UTF8.GetString(buffer, position, count);
            position += count;
            return value;
        }

        public bool ReadBoolean()
        {
            return ReadByte() == 1;
        }

        public ushort ReadUInt16()
        {
            int value = ReadByte();
            value |= ReadByte() << 8;
            return (ushort)value;
        }

        public int ReadInt32()
        {
            return (int)ReadUInt32();
        }

        public float ReadSingle()
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(ReadUInt32()), 0);
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Quaternion ReadQuaternion()
        {
            return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public uint ReadPackedUInt32()
        {
            // Reads a fixed four-byte little-endian uint, where UNet's ReadPackedUInt32 reads a
            // variable-length form of one to five bytes, so these bytes cannot be read from or by
            // a real UNet stream.
            return ReadUInt32();
        }
    }
}
