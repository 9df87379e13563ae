// Stand-in for UNet's NetworkBehaviour: a MonoBehaviour that reads its NetworkIdentity's id and flags.
// There is no weaver: [Command] and [ClientRpc] methods are plain C# calls, so CmdX -> RpcX runs only on
// the caller's side (right for the host alone; another process does not see it).
namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity
        {
            get { return GetComponent<NetworkIdentity>(); }
        }

        public bool hasAuthority
        {
            get { NetworkIdentity identity = Identity; return identity != null && identity.hasAuthority; }
        }

        public bool isLocalPlayer
        {
            get { NetworkIdentity identity = Identity; return identity != null && identity.isLocalPlayer; }
        }

        public NetworkInstanceId netId
        {
            get { NetworkIdentity identity = Identity; return identity != null ? identity.netId : new NetworkInstanceId(0); }
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }
    }
}
