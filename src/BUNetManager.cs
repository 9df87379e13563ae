/*
 * Runs a LAN game session over Unity's UNET layer from one lazily created singleton that survives
 * scene loads. It can act as a host, which is a server plus its own local client, or as a client
 * that joins a host by IP. Clients ask the server to spawn objects by sending a Resources path and
 * a pose. The server loads that prefab, accepts it only if RegisterNetObjects registered it, then
 * spawns it as a player, a client-owned object or a server object. Extra joiners get a room-full
 * notice and disconnect themselves, as kicked clients do. Disconnect clears all the stored
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class BUNetManager : MonoBehaviour
{
    /// <summary>
    /// Message ids for the custom requests and notices. Server and client register handlers under
    /// the same values, so each id must stay unique and agree on both ends.
    /// </summary>
    public class CustomMsgType
    {
        public const short CreateLocalPlayer = 100;
        public const short CreateClientAuthorityObject = 101;
        public const short CreateServerObject = 102;

        public const short RoomIsFull = 103;
        public const short KickOutClient = 104;
    }

    public delegate void DelegateMsg(NetworkMessage netMsg);

    /// <summary>
    /// Request body shared by the three spawn messages. Serialize and Deserialize must keep the
    /// same field order (path, position, rotation, packed controller id), or every later field is
    /// misread. Only the local-player request sets controllerId; the other two send its default of
    /// 0.
    /// </summary>
    private class NetPrefabPathMsg : MessageBase
    {
        public string prefabPath;
        public short controllerId;
        public Vector3 pos = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(prefabPath);
            writer.Write(pos);
            writer.Write(rotation);
            writer.WritePackedUInt32((uint)controllerId);
        }

        public override void Deserialize(NetworkReader reader)
        {
            prefabPath = reader.ReadString();
            pos = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            controllerId = (short)reader.ReadPackedUInt32();
        }
    }

    /// <summary>
    /// Null until CreateLanHost or ConnectToLanHost runs, and set back to null by StopClient. The
    /// public methods that send through client.connection need it set.
    /// </summary>
    public NetworkClient client;

    [HideInInspector]
    public string ip = "127.0.0.1";

    [HideInInspector]
    public int port = 9126;

    [HideInInspector]
    public string hostIconName;

    [HideInInspector]
    public string hostName;

    [HideInInspector]
    public string mapId;

    private short localPlayerControlId;

    /// <summary>
    /// Resources paths already passed to RegisterNetObjects. Repeating a path loads and registers
    /// nothing.
    /// </summary>
    private List<string> hasRegisterNetObjectsPaths = new List<string>();

    /// <summary>
    /// Prefabs the server agrees to spawn. LoadRegisteredNetPrefab rejects any loaded prefab that
    /// is not in this set.
    /// </summary>
    private HashSet<GameObject> registeredNetPrefabs = new HashSet<GameObject>();

    //Host
    public bool IsHost
    {
        get
        {
            return NetworkServer.active;
        }
    }

    //Singleton
    private static BUNetManager instance;
    /// <summary>
    /// Unity's overloaded null check means a destroyed instance is replaced by a new one. The new
    /// instance starts with no registered prefabs and no callbacks.
    /// </summary>
    public static BUNetManager Instance
    {
        get
        {
            if (!instance)
            {
                GameObject netManObj = new GameObject("BUNetManager");
                DontDestroyOnLoad(netManObj);
                instance = netManObj.AddComponent<BUNetManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Marks the client scene ready only once, using the client's connection, so client must
    /// already be connected. Later calls do nothing while the scene is ready.
    /// </summary>
    public void SetClientSceneReady()
    {
        if (!ClientScene.ready)
        {
            ClientScene.Ready(client.connection);
        }
    }

    /// <summary>
    /// Requires a client from CreateLanHost or ConnectToLanHost. Each call takes the next
    /// controller id: 0 for the first local player of a connection, then 1, and so on.
    /// </summary>
    public void CreateLocalPlayer(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg netPrefabPath = new NetPrefabPathMsg();
        netPrefabPath.prefabPath = prefabPath;
        netPrefabPath.pos = pos;
        netPrefabPath.rotation = rotation;
        netPrefabPath.controllerId = localPlayerControlId;
        localPlayerControlId += 1;
        client.connection.Send(CustomMsgType.CreateLocalPlayer, netPrefabPath);
    }

    /// <summary>
    /// Returns the prefab only when the path is non-empty, Resources finds it, and
    /// RegisterNetObjects registered that same asset. Every other case logs and returns null, and
    /// the server handlers then drop the request without replying.
    /// </summary>
    private GameObject LoadRegisteredNetPrefab(string prefabPath)
    {
        if (string.IsNullOrEmpty(prefabPath))
        {
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        if (prefab == null || !registeredNetPrefabs.Contains(prefab))
        {
            Debug.Log("BUNetManager >>>>>>>>>>>>>>> Unregistered Net Object: " + prefabPath);
            return null;
        }
        return prefab;
    }

    /// <summary>
    /// Server handler that spawns the prefab as the player object of the sending connection, using
    /// the controller id the client chose.
    /// </summary>
    private void HostCreateLocalPlayer(NetworkMessage netMsg)
    {
        NetPrefabPathMsg netPrefabPath = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject prefab = LoadRegisteredNetPrefab(netPrefabPath.prefabPath);
        if (prefab == null)
        {
            return;
        }
        GameObject gameObj = Instantiate(prefab, netPrefabPath.pos, netPrefabPath.rotation) as GameObject;
        NetworkServer.AddPlayerForConnection(netMsg.conn, gameObj, netPrefabPath.controllerId);
    }

    /// <summary>
    /// Only sends the request. Nothing is created locally until the server spawns the object and
    /// the spawn reaches this client.
    /// </summary>
    public void CreateClientAuthorityObject(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg netPrefabPath = new NetPrefabPathMsg();
        netPrefabPath.prefabPath = prefabPath;
        netPrefabPath.pos = pos;
        netPrefabPath.rotation = rotation;
        client.connection.Send(CustomMsgType.CreateClientAuthorityObject, netPrefabPath);
    }

    /// <summary>
    /// Server handler that spawns the object with authority given to the sending connection, so
    /// that client's hasAuthority checks (as in SyncTransform) pass.
    /// </summary>
    private void HostCreateClientAuthorityObject(NetworkMessage netMsg)
    {
        NetPrefabPathMsg netPrefabPath = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject prefab = LoadRegisteredNetPrefab(netPrefabPath.prefabPath);
        if (prefab == null)
        {
            return;
        }
        GameObject gameObj = Instantiate(prefab, netPrefabPath.pos, netPrefabPath.rotation) as GameObject;
        NetworkServer.SpawnWithClientAuthority(gameObj, netMsg.conn);
    }

    public void CreateServerObject(string prefabPath, Vector3 pos, Quaternion rotation)
    {
        NetPrefabPathMsg netPrefabPath = new NetPrefabPathMsg();
        netPrefabPath.prefabPath = prefabPath;
        netPrefabPath.pos = pos;
        netPrefabPath.rotation = rotation;
        client.connection.Send(CustomMsgType.CreateServerObject, netPrefabPath);
    }

    /// <summary>
    /// Server handler that spawns the object with no owning client.
    /// </summary>
    private void HostCreateServerObject(NetworkMessage netMsg)
    {
        NetPrefabPathMsg netPrefabPath = netMsg.ReadMessage<NetPrefabPathMsg>();
        GameObject prefab = LoadRegisteredNetPrefab(netPrefabPath.prefabPath);
        if (prefab == null)
        {
            return;
        }
        GameObject gameObj = Instantiate(prefab, netPrefabPath.pos, netPrefabPath.rotation) as GameObject;
        NetworkServer.Spawn(gameObj);
    }

    //IP
    public static string GetHostIP()
    {
        // Reads the local address from Unity's legacy Network API. HostBroadcast puts it in its
        // announcements and uses it to skip its own.
        return Network.player.ipAddress;
    }

    //connect state
    public bool IsConnected
    {
        get
        {
            // False before any connect and after StopClient, because client is null at those
            // times.
            if (client == null)
            {
                return false;
            }
            return client.isConnected;
        }
    }

    //room max count
    public int currRoomMaxPlayerCount
    {
        // Set only by CreateLanHost, so it stays 0 on a client that only joined.
        get;
        private set;
    }

    private void RoomIsFullOnServer(int clientConnIdOnServer)
    {
        NetworkServer.SendToClient(clientConnIdOnServer, CustomMsgType.RoomIsFull, new EmptyMessage());
    }

    /// <summary>
    /// Runs on a client told the room is full. The callback fires first, then Disconnect clears
    /// every callback, unregisters the handlers and stops the client.
    /// </summary>
    private void RoomIsFullOnClient(NetworkMessage netMsg)
    {
        if (OnRoomIsFull != null)
        {
            OnRoomIsFull(netMsg);
        }
        Disconnect();
    }

    /// <summary>
    /// Sends only the notice. The client disconnects itself in ClientBeKickOut, and the server sees
    /// that as an ordinary disconnect.
    /// </summary>
    public void HostKickOutClient(int clientConnIdOnServer)
    {
        NetworkServer.SendToClient(clientConnIdOnServer, CustomMsgType.KickOutClient, new EmptyMessage());
    }

    private void ClientBeKickOut(NetworkMessage netMsg)
    {
        if (OnClientBeKickOut != null)
        {
            OnClientBeKickOut(netMsg);
        }
        Disconnect();
    }

    public int ConnectionCountOnServer()
    {
        int count = 0;
        int conCount = NetworkServer.connections.Count;
        // Counts only non-null slots, e.g. connections [a, null, b] gives 2. Both
        // OnServerConnectClient and HostBroadcast rely on this count.
        for (int i = 0; i < conCount; i++)
        {
            if (NetworkServer.connections[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Loads every GameObject under the Resources path and registers each in two places.
    /// ClientScene lets clients create spawned copies, and registeredNetPrefabs lets the server
    /// spawn it. It must run on host and clients before any spawn request. A prefab reached by two
    /// paths is registered with ClientScene twice but kept once in the set.
    /// </summary>
    public void RegisterNetObjects(string resourcesPath)
    {
        if (!hasRegisterNetObjectsPaths.Contains(resourcesPath))
        {
            GameObject[] prefabs = Resources.LoadAll<GameObject>(resourcesPath);
            int prefabCount = prefabs.Length;
            for (int i = 0; i < prefabCount; i++)
            {
                ClientScene.RegisterPrefab(prefabs[i]);
                registeredNetPrefabs.Add(prefabs[i]);
                Debug.Log("BUNetManager >>>>>>>>>>>>>>> Register Net Object: " + prefabs[i].name);
            }
            hasRegisterNetObjectsPaths.Add(resourcesPath);
        }
    }

    #region Host
    /// <summary>
    /// Stores the room details that HostBroadcast announces and sets the callbacks. Then it starts
    /// the server on port and connects a local client to it.
    /// </summary>
    public void CreateLanHost(string hostIconName, string hostName, string mapId, int maxPlayerCount, DelegateMsg ConnectedCallback, DelegateMsg DisconnectedCallback, DelegateMsg OnServerJoinedClient, DelegateMsg OnServerLostClient)
    {
        this.hostIconName = hostIconName;
        this.hostName = hostName;
        this.mapId = mapId;
        this.currRoomMaxPlayerCount = maxPlayerCount;
        OnClientConnected = ConnectedCallback;
        OnClientDisconnected = DisconnectedCallback;
        this.OnServerJoinedClient = OnServerJoinedClient;
        this.OnServerLostClient = OnServerLostClient;

        // The server must listen before ConnectLocalServer. The client must exist before
        // RegisterClientHandlers, which does nothing while client is null.
        NetworkServer.Listen(port);
        client = ClientScene.ConnectLocalServer();
#pragma warning disable 618
        RegisterHostHandlers(true);
        RegisterClientHandlers(true);
        // Keeps the session running when the application loses focus.
        Application.runInBackground = true;
#pragma warning restore 618
    }

    public void ChangeEventOnServerLostClient(DelegateMsg OnServerLostClient)
    {
        this.OnServerLostClient = OnServerLostClient;
    }

    /// <summary>
    /// Passing true registers the server's connect, disconnect, error and spawn-request handlers,
    /// and false removes them. Disconnect calls it with false even when no server runs.
    /// </summary>
    public void RegisterHostHandlers(bool b)
    {
        if (b)
        {
            NetworkServer.RegisterHandler(MsgType.Connect, OnServerConnectClient);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnServerDisconnectClient);
            NetworkServer.RegisterHandler(MsgType.Error, OnServerError);

            NetworkServer.RegisterHandler(CustomMsgType.CreateLocalPlayer, HostCreateLocalPlayer);
            NetworkServer.RegisterHandler(CustomMsgType.CreateClientAuthorityObject, HostCreateClientAuthorityObject);
            NetworkServer.RegisterHandler(CustomMsgType.CreateServerObject, HostCreateServerObject);
        }
        else
        {
            NetworkServer.UnregisterHandler(MsgType.Connect);
            NetworkServer.UnregisterHandler(MsgType.Disconnect);
            NetworkServer.UnregisterHandler(MsgType.Error);

            NetworkServer.UnregisterHandler(CustomMsgType.CreateLocalPlayer);
            NetworkServer.UnregisterHandler(CustomMsgType.CreateClientAuthorityObject);
            NetworkServer.UnregisterHandler(CustomMsgType.CreateServerObject);
        }
    }

    /// <summary>
    /// Same switch for the client's handlers. With no client it registers and removes nothing.
    /// </summary>
    private void RegisterClientHandlers(bool b)
    {
        if (client != null)
        {
            if (b)
            {
                client.RegisterHandler(MsgType.Connect, OnConnected);
                client.RegisterHandler(MsgType.Disconnect, OnDisconnected);
                client.RegisterHandler(MsgType.Error, OnClientError);

                client.RegisterHandler(CustomMsgType.RoomIsFull, RoomIsFullOnClient);
                client.RegisterHandler(CustomMsgType.KickOutClient, ClientBeKickOut);
            }
            else
            {
                client.UnregisterHandler(MsgType.Connect);
                client.UnregisterHandler(MsgType.Disconnect);
                client.UnregisterHandler(MsgType.Error);

                client.UnregisterHandler(CustomMsgType.RoomIsFull);
                client.UnregisterHandler(CustomMsgType.KickOutClient);
            }
        }
    }

    private void OnServerError(NetworkMessage netMsg)
    {
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnServerError: " + netMsg);
    }

    private void OnClientError(NetworkMessage netMsg)
    {
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnClientError: " + netMsg);
    }

    private void OnConnected(NetworkMessage netMsg)
    {
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnConnected: " + OnClientConnected);
        if (OnClientConnected != null)
        {
            OnClientConnected(netMsg);
        }
    }

    private void OnDisconnected(NetworkMessage netMsg)
    {
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnDisconnected: " + OnClientDisconnected);
        if (OnClientDisconnected != null)
        {
            OnClientDisconnected(netMsg);
        }
    }

    /// <summary>
    /// Callback slots filled by CreateLanHost or ConnectToLanHost. Any of them may be null, and
    /// each use checks for that.
    /// </summary>
    DelegateMsg OnClientConnected;
    DelegateMsg OnClientDisconnected;

    DelegateMsg OnRoomIsFull;
    DelegateMsg OnClientBeKickOut;

    DelegateMsg OnServerJoinedClient;
    DelegateMsg OnServerLostClient;

    /// <summary>
    /// OnServerJoinedClient runs before the count check, so it also sees a client that is then told
    /// the room is full. With currRoomMaxPlayerCount 4, a fifth non-null connection gives 5 &gt; 4
    /// and gets RoomIsFull. The server itself does not close that connection.
    /// </summary>
    private void OnServerConnectClient(NetworkMessage netMsg)
    {
        if (OnServerJoinedClient != null)
        {
            OnServerJoinedClient(netMsg);
        }

        int clientsCount = ConnectionCountOnServer();
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnServerConnectClient >>>>>> clientsCount:" + clientsCount + " / currRoomMaxPlayerCount:" + currRoomMaxPlayerCount);
        if (clientsCount > currRoomMaxPlayerCount)
        {
            RoomIsFullOnServer(netMsg.conn.connectionId);
        }
    }

    private void OnServerDisconnectClient(NetworkMessage netMsg)
    {
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> OnServerDisconnectClient");
        // Removes the leaving connection's player objects before the callback runs.
        NetworkServer.DestroyPlayersForConnection(netMsg.conn);
        if (OnServerLostClient != null)
        {
            OnServerLostClient(netMsg);
        }
    }
    #endregion

    #region Client
    /// <summary>
    /// Stores the callbacks and replaces any existing client with a new one that connects to the
    /// trimmed ip on port. The connected callback then fires through OnConnected.
    /// </summary>
    public void ConnectToLanHost(string ip, DelegateMsg ConnectedCallback, DelegateMsg DisconnectedCallback, DelegateMsg RoomIsFullCallback, DelegateMsg BeKickOutCallback)
    {
        OnClientConnected = ConnectedCallback;
        OnClientDisconnected = DisconnectedCallback;
        OnRoomIsFull = RoomIsFullCallback;
        OnClientBeKickOut = BeKickOutCallback;
        // Kept in ip so that ClientTryReConnect can reuse it.
        this.ip = ip.Trim();
#pragma warning disable 618
        // A client left from a dropped connection (ClientTryReConnect) is stopped first.
        StopClient();
        client = new NetworkClient();
        RegisterClientHandlers(true);
        client.Connect(this.ip, this.port);
        Application.runInBackground = true;
#pragma warning restore 618
    }

    public void ChangeEventOnClientDisconnected(DelegateMsg DisconnectedCallback)
    {
        // Replaces only the disconnect callback and leaves the others as they are.
        OnClientDisconnected = DisconnectedCallback;
    }
#endregion

    /// <summary>
    /// Clears every callback and unregisters handlers before stopping the server and client, so the
    /// stop itself runs none of the stored callbacks. It works for host and client alike, because
    /// StopServer shuts down only an active server.
    /// </summary>
    public void Disconnect()
    {
        OnClientConnected = null;
        OnClientDisconnected = null;

        OnServerJoinedClient = null;
        OnServerLostClient = null;

        OnRoomIsFull = null;
        OnClientBeKickOut = null;

        RegisterHostHandlers(false);
        RegisterClientHandlers(false);
        StopServer();
        StopClient();
        Debug.Log("BUNetManager >>>>>>>>>>>>>>> Disconnect");
    }

    private void StopServer()
    {
        if (NetworkServer.active)
        {
            NetworkServer.Shutdown();
        }
    }

    private void StopClient()
    {
        if (client != null)
        {
            client.Disconnect();
            client.Shutdown();
            client = null;
            // The next connection's first local player takes controller id 0 again.
            localPlayerControlId = 0;
        }
        // Destroys all client-side spawned objects, even when there is no client.
        ClientScene.DestroyAllClientObjects();
    }

    public void ClientTryReConnect(DelegateMsg ConnectedCallback, DelegateMsg DisconnectedCallback)
    {
        // Reconnects to the last ip with new connect and disconnect callbacks. It keeps whatever
        // room-full and kick callbacks are stored at that moment.
        ConnectToLanHost(ip, ConnectedCallback, DisconnectedCallback, OnRoomIsFull, OnClientBeKickOut);
    }
}
