// Stand-in for UNet's NetworkInstanceId: the id the server gives a spawned object (equal by value).
namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        readonly uint m_Value;

        internal NetworkInstanceId(uint value)
        {
            m_Value = value;
        }

        public uint Value
        {
            get { return m_Value; }
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return (int)m_Value;
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }
}
