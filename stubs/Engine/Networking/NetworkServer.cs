// Stand-in for UNet's NetworkServer: a TCP listener on all interfaces, connections by id (the host's local
// client is id 0), handlers run on the main thread, and spawning of networked objects (their sync lists go along).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static TcpListener listener;
        static readonly List<NetworkConnection> slots = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint nextNetId = 1;

        public static bool active { get; private set; }

        // The host's local client (connection 0), which shares the server's instances.
        internal static bool hasLocalClient
        {
            get { return slots.Count > 0 && slots[0] != null; }
        }

        // Index = connectionId; slots of closed connections are null.
        public static List<NetworkConnection> connections
        {
            // Hands out the live list, so a caller can add, remove or null its slots, where UNet
            // exposes its connections as a read-only collection.
            get { return slots; }
        }

        public static bool Listen(int serverPort)
        {
            // Listens on TCP, where UNet's server runs over its UDP-based NetworkTransport layer.
            TcpListener l = new TcpListener(IPAddress.Any, serverPort);
            try
            {
                l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                l.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("NetworkServer.Listen(" + serverPort + ") failed: " + e.Message);
                return false;
            }
            listener = l;
            active = true;
            Thread accept = new Thread(() => AcceptLoop(l));
            accept.IsBackground = true;
            accept.Start();
            return true;
        }

        static void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                NetworkConnection conn = new NetworkConnection();
                try
                {
                    client = l.AcceptTcpClient();
                    conn.SetSocket(client);
                    conn.OpenStream();
                }
                catch (Exception)
                {
                    return;
                }
                EngineHost.Post(() => AddRemoteConnection(l, conn));
                conn.StartReading();
            }
        }

        static void AddRemoteConnection(TcpListener l, NetworkConnection conn)
        {
            if (l != listener)
            {
                conn.Close();
                return;
            }
            if (slots.Count == 0)
            {
                slots.Add(null);
            }
            int id = slots.IndexOf(null, 1);
            if (id < 0)
            {
                id = slots.Count;
                slots.Add(null);
            }
            conn.connectionId = id;
            conn.onData = HandleData;
            conn.onClosed = HandleClosed;
            slots[id] = conn;
            NetworkConnection.InvokeHandler(handlers, MsgType.Connect, conn, new byte[0]);
        }

        // ClientScene.ConnectLocalServer: connection 0 on both sides, no socket.
        internal static void AddLocalClient(NetworkClient client)
        {
            NetworkConnection toClient = new NetworkConnection();
            NetworkConnection toServer = new NetworkConnection();
            toClient.peer = toServer;
            toServer.peer = toClient;
            toClient.onData = HandleData;
            if (slots.Count == 0)
            {
                slots.Add(null);
            }
            slots[0] = toClient;
            client.SetLocalConnection(toServer);
            // The server's Connect handler runs at the next frame, before the local client's.
            EngineHost.Post(() => toClient.Deliver(MsgType.Connect, new byte[0]));
            EngineHost.Post(() => toServer.Deliver(MsgType.Connect, new byte[0]));
        }

        static void HandleData(NetworkConnection conn, short msgType, byte[] payload)
        {
            if (msgType == MsgType.Ready)
            {
                SetClientReady(conn);
                return;
            }
            if (msgType == MsgType.Command)
            {
                // Runs a command from any connection on any spawned object, where UNet drops, with
                // a warning, a command from a connection that neither has the object as its player
                // nor holds client authority over it.
                RemoteCalls.Run(spawned, payload);
                return;
            }
            NetworkConnection.InvokeHandler(handlers, msgType, conn, payload);
        }

        static void HandleClosed(NetworkConnection conn)
        {
            int id = slots.IndexOf(conn);
            if (id >= 0)
            {
                slots[id] = null;
            }
            NetworkConnection.InvokeHandler(handlers, MsgType.Disconnect, conn, new byte[0]);
        }

        public static void Shutdown()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            foreach (NetworkConnection conn in slots)
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
            slots.Clear();
            handlers.Clear();
            spawned.Clear();
            active = false;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            if (connectionId >= 0 && connectionId < slots.Count && slots[connectionId] != null)
            {
                slots[connectionId].Send(msgType, msg);
                return;
            }
            Debug.LogError("NetworkServer.SendToClient: no connection " + connectionId);
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool result = true;
            foreach (NetworkConnection conn in slots)
            {
                if (conn != null)
                {
                    result &= conn.Send(msgType, msg);
                }
            }
            return result;
        }

        /// <summary>
        /// playerControllerId is ignored and no player controller is recorded on the connection,
        /// unlike UNet, which stores the player under that id on the connection.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (conn == null || player == null)
            {
                Debug.LogError("AddPlayerForConnection: no connection or no player object");
                return false;
            }
            NetworkIdentity identity = IdentityOf(player);
            identity.isPlayer = true;
            return SpawnOwned(identity, conn);
        }

        public static void Spawn(GameObject obj)
        {
            SpawnOwned(IdentityOf(obj), null);
        }

        /// <summary>
        /// Only a null connection is refused here, where UNet also refuses a connection that is not
        /// yet ready.
        /// </summary>
        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (conn == null)
            {
                Debug.LogError("SpawnWithClientAuthority: no connection for " + obj);
                return false;
            }
            return SpawnOwned(IdentityOf(obj), conn);
        }

        // Destroys the connection's player and client-authority objects here and on every client.
        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            if (conn == null)
            {
                return;
            }
            foreach (NetworkIdentity identity in conn.ownedObjects.ToArray())
            {
                DestroyObject(identity);
            }
            conn.ownedObjects.Clear();
        }

        /// <summary>
        /// Adds a NetworkIdentity to an object that has none, where UNet logs an error and neither
        /// spawns nor adds a player for such an object.
        /// </summary>
        static NetworkIdentity IdentityOf(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                identity = obj.AddComponent<NetworkIdentity>();
            }
            return identity;
        }

        static bool SpawnOwned(NetworkIdentity identity, NetworkConnection owner)
        {
            if (!active)
            {
                Debug.LogError("NetworkServer: cannot spawn " + identity.gameObject + " while the server is not active");
                return false;
            }
            identity.netId = new NetworkInstanceId(nextNetId++);
            identity.owner = owner;
            // On the host the server's instance is also the local client's: it has authority over
            // server objects and its own objects, and its player is the local player.
            bool ownedByHost = owner != null && owner.peer != null;
            identity.hasAuthority = owner == null || ownedByHost;
            identity.isLocalPlayer = identity.isPlayer && ownedByHost;
            if (owner != null)
            {
                owner.ownedObjects.Add(identity);
            }
            spawned[identity.netId] = identity;
            SyncLists.Of(identity);
            foreach (NetworkBehaviour behaviour in identity.GetComponents<NetworkBehaviour>())
            {
                behaviour.OnStartServer();
            }
            foreach (NetworkConnection conn in slots.ToArray())
            {
                if (conn != null && conn.isReady)
                {
                    ShowTo(conn, identity);
                }
            }
            return true;
        }

        static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(spawned.Values))
            {
                if (identity)
                {
                    ShowTo(conn, identity);
                }
            }
        }

        static void ShowTo(NetworkConnection conn, NetworkIdentity identity)
        {
            if (conn.peer != null)
            {
                ClientScene.ShowShared(identity);
                return;
            }
            if (identity.serverOnly)
            {
                return;
            }
            ObjectSpawnMessage msg = new ObjectSpawnMessage();
            msg.assetId = ClientScene.AssetIdOf(identity.gameObject);
            msg.netId = identity.netId.Value;
            msg.position = identity.transform.position;
            msg.rotation = identity.transform.rotation;
            msg.isLocalPlayer = identity.isPlayer && identity.owner == conn;
            msg.hasAuthority = identity.owner == conn;
            conn.Send(MsgType.ObjectSpawn, msg);
            List<ISyncList> lists = SyncLists.Of(identity);
            for (int i = 0; i < lists.Count; i++)
            {
                if (lists[i].Count > 0)
                {
                    conn.SendBytes(MsgType.SyncList, SyncLists.Message(identity, i, lists[i]));
                }
            }
        }

        // To every ready client of another process.
        internal static void SendToRemotes(short msgType, byte[] payload)
        {
            foreach (NetworkConnection conn in slots)
            {
                if (conn != null && conn.isReady && conn.peer == null && !conn.closed)
                {
                    conn.SendBytes(msgType, payload);
                }
            }
        }

        static void DestroyObject(NetworkIdentity identity)
        {
            spawned.Remove(identity.netId);
            ObjectDestroyMessage msg = new ObjectDestroyMessage();
            msg.netId = identity.netId.Value;
            foreach (NetworkConnection conn in slots)
            {
                if (conn != null && conn.isReady && conn.peer == null && !conn.closed)
                {
                    conn.Send(MsgType.ObjectDestroy, msg);
                }
            }
            ClientScene.ForgetShared(identity);
            if (identity)
            {
                Object.Destroy(identity.gameObject);
            }
        }
    }
}
