// Stand-in for UNet's NetworkWriter: little-endian writes with UNet's byte layout.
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

        // 1 byte up to 240, 2 up to 2287, 3 up to 67823, then 250 + 3 bytes or 251 + 4 bytes.
        public void WritePackedUInt32(uint value)
        {
            if (value <= 240)
            {
                WriteByte((byte)value);
            }
            else if (value <= 2287)
            {
                WriteByte((byte)((value - 240) / 256 + 241));
                WriteByte((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                WriteByte(249);
                WriteByte((byte)((value - 2288) / 256));
                WriteByte((byte)((value - 2288) % 256));
            }
            else if (value <= 16777215)
            {
                WriteByte(250);
                WriteByte((byte)value);
                WriteByte((byte)(value >> 8));
                WriteByte((byte)(value >> 16));
            }
            else
            {
                WriteByte(251);
                WriteUInt32(value);
            }
        }
    }
}
