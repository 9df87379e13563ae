// Stand-in for UNet's MessageBase: a message writes and reads its own fields.
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase
    {
    }
}
