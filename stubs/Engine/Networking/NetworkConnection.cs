// Stand-in for UNet's NetworkConnection: one end of a link, over TCP or in process (the host's local client).
// TCP frames are [ushort payload length][short msgType][payload]. Sockets are read on background threads;
// every frame and the remote close reach the owner on the main thread through EngineHost.Post.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId;

        internal bool isReady;
        internal bool closed;
        // Player objects and client-authority objects owned by this connection (server side).
        internal readonly List<NetworkIdentity> ownedObjects = new List<NetworkIdentity>();
        // Set by the owner (server or client); run on the main thread.
        internal Action<NetworkConnection, short, byte[]> onData;
        internal Action<NetworkConnection> onClosed;
        // The other end of an in-process link; null for TCP.
        internal NetworkConnection peer;

        TcpClient tcp;
        NetworkStream stream;
        readonly object sendLock = new object();

        public bool Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            return SendBytes(msgType, writer.ToArray());
        }

        internal bool SendBytes(short msgType, byte[] payload)
        {
            if (closed)
            {
                Debug.LogError("NetworkConnection " + connectionId + ": send on a closed connection, msgType " + msgType);
                return false;
            }
            if (payload.Length > ushort.MaxValue)
            {
                Debug.LogError("NetworkConnection " + connectionId + ": message too large (" + payload.Length + " bytes), msgType " + msgType);
                return false;
            }
            if (peer != null)
            {
                NetworkConnection to = peer;
                EngineHost.Post(() => to.Deliver(msgType, payload));
                return true;
            }
            if (stream == null)
            {
                Debug.LogError("NetworkConnection " + connectionId + ": send before the connection is up, msgType " + msgType);
                return false;
            }
            byte[] frame = new byte[payload.Length + 4];
            frame[0] = (byte)payload.Length;
            frame[1] = (byte)(payload.Length >> 8);
            frame[2] = (byte)msgType;
            frame[3] = (byte)(msgType >> 8);
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            try
            {
                lock (sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                }
                return true;
            }
            catch (Exception)
            {
                // The read thread reports the close.
                return false;
            }
        }

        internal void Deliver(short msgType, byte[] payload)
        {
            if (!closed && onData != null)
            {
                onData(this, msgType, payload);
            }
        }

        internal void SetSocket(TcpClient client)
        {
            tcp = client;
        }

        // Called on a background thread once the socket is connected; frames may be sent from then on.
        internal void OpenStream()
        {
            tcp.NoDelay = true;
            stream = tcp.GetStream();
        }

        // Called after the owner has posted its connect event, so frames are handled after it.
        internal void StartReading()
        {
            Thread reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start();
        }

        void ReadLoop()
        {
            byte[] head = new byte[4];
            try
            {
                while (ReadFully(head))
                {
                    byte[] payload = new byte[head[0] | head[1] << 8];
                    short msgType = (short)(head[2] | head[3] << 8);
                    if (!ReadFully(payload))
                    {
                        break;
                    }
                    EngineHost.Post(() => Deliver(msgType, payload));
                }
            }
            catch (Exception)
            {
            }
            EngineHost.Post(ClosedByPeer);
        }

        bool ReadFully(byte[] into)
        {
            int got = 0;
            while (got < into.Length)
            {
                int n = stream.Read(into, got, into.Length - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        void ClosedByPeer()
        {
            if (closed)
            {
                return;
            }
            Close();
            if (onClosed != null)
            {
                onClosed(this);
            }
        }

        // Closes this end; no handler runs for a close made here.
        internal void Close()
        {
            closed = true;
            isReady = false;
            if (tcp != null)
            {
                try
                {
                    tcp.Client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                tcp.Close();
            }
        }

        internal static void InvokeHandler(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, NetworkConnection conn, byte[] payload)
        {
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(msgType, out handler))
            {
                if (msgType != MsgType.Connect && msgType != MsgType.Disconnect && msgType != MsgType.Error)
                {
                    Debug.LogError("No handler for message " + msgType + " on connection " + conn.connectionId);
                }
                return;
            }
            NetworkMessage msg = new NetworkMessage();
            msg.msgType = msgType;
            msg.conn = conn;
            msg.reader = new NetworkReader(payload);
            handler(msg);
        }
    }
}
