// Stand-in for UNet's NetworkBehaviour: a MonoBehaviour that reads its NetworkIdentity's id and flags. The weaver
// (stubs/Weaver) makes every [Command] and [ClientRpc] method start with CallCommand / CallClientRpc below: a command
// called on a client goes to the server's copy of the object, a client RPC called on the server goes to every ready
// client's copy (the host's local client shares the server's copy and runs it at once), arguments and all.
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

        // The first step of a woven [Command]: true runs the body here (on the server); a client sends the call instead.
        protected bool CallCommand(string name, object[] args)
        {
            if (NetworkServer.active)
            {
                return true;
            }
            NetworkConnection conn = ClientScene.readyConnection;
            if (conn == null || conn.closed || !ClientScene.ready)
            {
                Debug.LogError("Command " + name + " called without a ready connection to the server");
                return false;
            }
            conn.SendBytes(MsgType.Command, RemoteCalls.Message(this, name, args));
            return false;
        }

        // The first step of a woven [ClientRpc]: the server sends the call to every ready remote client and runs the
        // body for the host's local client; a client runs it only as the server's call.
        protected bool CallClientRpc(string name, object[] args)
        {
            if (RemoteCalls.Received(this, name))
            {
                return true;
            }
            if (!NetworkServer.active)
            {
                Debug.LogError("ClientRpc " + name + " called on a client");
                return false;
            }
            NetworkServer.SendToRemotes(MsgType.Rpc, RemoteCalls.Message(this, name, args));
            return NetworkServer.hasLocalClient;
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }
    }
}
