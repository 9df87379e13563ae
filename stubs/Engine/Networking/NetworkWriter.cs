// Stand-in for UNet's NetworkWriter: little-endian writes in a plain layout of its own.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        const int MaxStringLength = 32768;

        readonly List<byte> buffer = new List<byte>();

        public NetworkWriter()
        {
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        void WriteByte(byte value)
        {
            buffer.Add(value);
        }

        void WriteUInt32(uint value)
        {
            WriteByte((byte)value);
            WriteByte((byte)(value >> 8));
            WriteByte((byte)(value >> 16));
            WriteByte((byte)(value >> 24));
        }

        // null goes out as length 0 and so arrives as "".
        public void Write(string value)
        {
            if (value == null)
            {
                Write((ushort)0);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= MaxStringLength)
            {
                throw new IndexOutOfRangeException("NetworkWriter: string of " + bytes.Length + " bytes is too long");
            }
            Write((ushort)bytes.Length);
            buffer.AddRange(bytes);
        }

        public void Write(bool value)
        {
            WriteByte((byte)(value ? 1 : 0));
        }

        public void Write(ushort value)
        {
            WriteByte((byte)value);
            WriteByte((byte)(value >> 8));
        }

        public void Write(int value)
        {
            WriteUInt32((uint)value);
        }

        // A float travels as its IEEE bits in a uint32.
        public void Write(float value)
        {
            WriteUInt32(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        // Both ends are stand-ins: a packed uint travels as a plain four-byte uint.
        public void WritePackedUInt32(uint value)
        {
            WriteUInt32(value);
        }
    }
}
