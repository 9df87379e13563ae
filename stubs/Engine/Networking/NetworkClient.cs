// Stand-in for UNet's NetworkClient: a TCP client of NetworkServer, or the host's in-process local client.
// Connect is asynchronous; on success the Connect handler runs (main thread), on failure or when the server
// closes the link the Disconnect handler runs. A Disconnect made here runs no handler.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection m_Connection;

        public NetworkClient()
        {
        }

        public NetworkConnection connection
        {
            get { return m_Connection; }
        }

        public bool isConnected { get; private set; }

        public void Connect(string serverIp, int serverPort)
        {
            Disconnect();
            NetworkConnection conn = new NetworkConnection();
            conn.onData = HandleData;
            conn.onClosed = HandleClosed;
            m_Connection = conn;
            TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
            conn.SetSocket(tcp);
            Thread connector = new Thread(() =>
            {
                try
                {
                    tcp.Connect(serverIp, serverPort);
                    conn.OpenStream();
                }
                catch (Exception e)
                {
                    EngineHost.Post(() => ConnectFailed(conn, e));
                    return;
                }
                EngineHost.Post(() => Connected(conn));
                conn.StartReading();
            });
            connector.IsBackground = true;
            connector.Start();
        }

        internal void SetLocalConnection(NetworkConnection toServer)
        {
            Disconnect();
            toServer.onData = HandleData;
            m_Connection = toServer;
            isConnected = true;
        }

        void Connected(NetworkConnection conn)
        {
            if (conn != m_Connection || conn.closed)
            {
                return;
            }
            isConnected = true;
            NetworkConnection.InvokeHandler(handlers, MsgType.Connect, conn, new byte[0]);
        }

        void ConnectFailed(NetworkConnection conn, Exception e)
        {
            if (conn != m_Connection || conn.closed)
            {
                return;
            }
            Debug.Log("NetworkClient: connect failed: " + e.Message);
            conn.Close();
            NetworkConnection.InvokeHandler(handlers, MsgType.Disconnect, conn, new byte[0]);
        }

        void HandleData(NetworkConnection conn, short msgType, byte[] payload)
        {
            if (msgType == MsgType.ObjectSpawn)
            {
                ClientScene.OnObjectSpawn(new NetworkReader(payload));
                return;
            }
            if (msgType == MsgType.ObjectDestroy)
            {
                ClientScene.OnObjectDestroy(new NetworkReader(payload));
                return;
            }
            if (msgType == MsgType.SyncList)
            {
                SyncLists.Apply(ClientScene.objects, payload);
                return;
            }
            if (msgType == MsgType.Rpc)
            {
                RemoteCalls.Run(ClientScene.objects, payload);
                return;
            }
            NetworkConnection.InvokeHandler(handlers, msgType, conn, payload);
        }

        void HandleClosed(NetworkConnection conn)
        {
            isConnected = false;
            ClientScene.ready = false;
            NetworkConnection.InvokeHandler(handlers, MsgType.Disconnect, conn, new byte[0]);
        }

        public void Disconnect()
        {
            if (m_Connection != null)
            {
                m_Connection.Close();
                m_Connection = null;
                ClientScene.ready = false;
            }
            isConnected = false;
        }

        public void Shutdown()
        {
            Disconnect();
            handlers.Clear();
        }

        /// <summary>
        /// Unity refuses types up to MsgType.InternalHighest; here any type is stored, the last one
        /// winning, and a type HandleData consumes itself never reaches it.
        /// </summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (m_Connection == null || !isConnected)
            {
                Debug.LogError("NetworkClient.Send: not connected");
                return false;
            }
            return m_Connection.Send(msgType, msg);
        }
    }
}
