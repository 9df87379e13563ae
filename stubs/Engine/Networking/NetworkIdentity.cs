// Stand-in for UNet's NetworkIdentity: an object's network id, owner and authority flags.
namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool serverOnly { get; set; }

        public bool localPlayerAuthority { get; set; }

        public NetworkInstanceId netId { get; internal set; }

        internal bool hasAuthority;
        internal bool isLocalPlayer;
        internal bool isPlayer;
        // Server side: the connection the object was spawned for (player or client authority), else null.
        internal NetworkConnection owner;
    }
}
