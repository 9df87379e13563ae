// Stand-in for UNet's ClientScene: the client's ready state, registered prefabs and spawned objects.
// On the host the local client shares the server's instances; a remote client instantiates the
// registered prefab named in the spawn message. State is per process.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class ClientScene
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> spawnedObjects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        public static bool ready { get; internal set; }

        // The connection made ready: the one a client's sync list changes go out on.
        internal static NetworkConnection readyConnection { get; private set; }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return spawnedObjects; }
        }

        // A fresh start of the app (EngineHost.Boot): not ready, nothing spawned or registered.
        internal static void Reset()
        {
            ready = false;
            readyConnection = null;
            spawnedObjects.Clear();
            prefabs.Clear();
        }

        // Needs a listening server; the client is connection 0 there.
        public static NetworkClient ConnectLocalServer()
        {
            NetworkClient client = new NetworkClient();
            if (!NetworkServer.active)
            {
                Debug.LogError("ConnectLocalServer: the server is not active");
                return client;
            }
            NetworkServer.AddLocalClient(client);
            return client;
        }

        // The server then shows this client every spawned object, now and later.
        public static bool Ready(NetworkConnection conn)
        {
            if (ready)
            {
                Debug.LogError("ClientScene.Ready: already ready");
                return false;
            }
            if (conn == null)
            {
                Debug.LogError("ClientScene.Ready: no connection");
                return false;
            }
            ready = true;
            readyConnection = conn;
            return conn.SendBytes(MsgType.Ready, new byte[0]);
        }

        // Spawn messages name the prefab by its name.
        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("ClientScene.RegisterPrefab: null prefab");
                return;
            }
            // Keyed by the prefab's name, while UNet keys registered prefabs by the asset id of
            // their NetworkIdentity and logs an error for a prefab without one; no such check is
            // made here.
            prefabs[prefab.name] = prefab;
        }

        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in spawnedObjects.Values)
            {
                if (identity)
                {
                    Object.Destroy(identity.gameObject);
                }
            }
            spawnedObjects.Clear();
        }

        internal static string AssetIdOf(GameObject obj)
        {
            string name = obj.name;
            while (name.EndsWith("(Clone)"))
            {
                name = name.Substring(0, name.Length - "(Clone)".Length);
            }
            return name;
        }

        // Host: the server's instance becomes the local client's.
        internal static void ShowShared(NetworkIdentity identity)
        {
            if (spawnedObjects.ContainsKey(identity.netId))
            {
                return;
            }
            spawnedObjects[identity.netId] = identity;
            StartClient(identity);
        }

        internal static void ForgetShared(NetworkIdentity identity)
        {
            NetworkIdentity shown;
            if (spawnedObjects.TryGetValue(identity.netId, out shown) && ReferenceEquals(shown, identity))
            {
                spawnedObjects.Remove(identity.netId);
            }
        }

        internal static void OnObjectSpawn(NetworkReader reader)
        {
            ObjectSpawnMessage msg = new ObjectSpawnMessage();
            msg.Deserialize(reader);
            NetworkInstanceId netId = new NetworkInstanceId(msg.netId);
            NetworkIdentity existing;
            if (spawnedObjects.TryGetValue(netId, out existing) && existing)
            {
                return;
            }
            GameObject prefab;
            if (!prefabs.TryGetValue(msg.assetId, out prefab) || prefab == null)
            {
                Debug.LogError("ClientScene: no registered prefab named '" + msg.assetId + "' for netId " + msg.netId);
                return;
            }
            GameObject obj = Object.Instantiate(prefab, msg.position, msg.rotation);
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                identity = obj.AddComponent<NetworkIdentity>();
            }
            identity.netId = netId;
            identity.isLocalPlayer = msg.isLocalPlayer;
            identity.hasAuthority = msg.hasAuthority;
            spawnedObjects[netId] = identity;
            SyncLists.Of(identity);
            StartClient(identity);
        }

        internal static void OnObjectDestroy(NetworkReader reader)
        {
            ObjectDestroyMessage msg = new ObjectDestroyMessage();
            msg.Deserialize(reader);
            NetworkInstanceId netId = new NetworkInstanceId(msg.netId);
            NetworkIdentity identity;
            if (spawnedObjects.TryGetValue(netId, out identity))
            {
                spawnedObjects.Remove(netId);
                if (identity)
                {
                    Object.Destroy(identity.gameObject);
                }
            }
        }

        /// <summary>
        /// Only OnStartLocalPlayer is called here, and only for the local player, while UNet also
        /// calls OnStartClient and OnStartAuthority on a spawned object's behaviours.
        /// </summary>
        static void StartClient(NetworkIdentity identity)
        {
            if (identity.isLocalPlayer)
            {
                foreach (NetworkBehaviour behaviour in identity.GetComponents<NetworkBehaviour>())
                {
                    behaviour.OnStartLocalPlayer();
                }
            }
        }
    }

    internal class ObjectSpawnMessage : MessageBase
    {
        public string assetId;
        public uint netId;
        public Vector3 position;
        public Quaternion rotation;
        public bool isLocalPlayer;
        public bool hasAuthority;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(assetId);
            writer.WritePackedUInt32(netId);
            writer.Write(position);
            writer.Write(rotation);
            writer.Write(isLocalPlayer);
            writer.Write(hasAuthority);
        }

        public override void Deserialize(NetworkReader reader)
        {
            assetId = reader.ReadString();
            netId = reader.ReadPackedUInt32();
            position = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            isLocalPlayer = reader.ReadBoolean();
            hasAuthority = reader.ReadBoolean();
        }
    }

    internal class ObjectDestroyMessage : MessageBase
    {
        public uint netId;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32(netId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadPackedUInt32();
        }
    }
}
