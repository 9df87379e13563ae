/*
 * Room player list over UNet. The constructor registers handlers, builds the local player's info
 * and sends it to the host. The host keeps one entry per connection and broadcasts the full list
 * to each client, which replaces its own dictionary and raises OnPlayerInfosUpdate. One message
 * id, SendToServer, carries a single PlayerInfo to the host and a PlayerInfos list back. Destroy
 * undoes the registrations and disconnects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Room
{
    public class NetRoom
    {
        /// <summary>
        /// Keyed by playerId. On a client it is swapped for a fresh dictionary on every broadcast,
        /// so held references go stale.
        /// </summary>
        internal Dictionary<string, PlayerInfo> playerInfos;//玩家(player id/playerinfo)

        internal PlayerInfo localPlayerInfo;
        internal PlayerInfo remotePlayerInfo;

        internal PhotosLoader photosLoader;

        internal NetRoom()
        {
            playerInfos = new Dictionary<string, PlayerInfo>();
            // Handlers are registered before SendToServer, so this instance can handle the
            // broadcast answering its own message.
            RegisterHostHandlers(true);
            RegisterClientHandlers(true);

            // In the editor a random number from 10 to 99 is appended to the device id, so several
            // editor instances on one machine get different ids.
            Global.playerId = Application.isEditor ? BTool.DeviceId + UnityEngine.Random.Range(10, 100) : BTool.DeviceId;
            localPlayerInfo = new PlayerInfo();
            localPlayerInfo.playerId = Global.playerId;
            localPlayerInfo.playerPhotoUrl = Account.AccountManager.Instance.HeadImgUrl;
            // With no account nickname a fallback such as "Abc42" is used.
            localPlayerInfo.userNickname = string.IsNullOrEmpty(Account.AccountManager.Instance.UserNickname) ? "Abc" + UnityEngine.Random.Range(10, 100) : Account.AccountManager.Instance.UserNickname;
            localPlayerInfo.isRoomCreater = BUNetManager.Instance.IsHost;
            // Needs BUNetManager's client to exist here, because Send is called on it directly.
            SendToServer();

            photosLoader = new PhotosLoader();


            this.battleClient = new BattleOnClient();
            this.battleSever = new BattleOnSever();
        }

        internal BattleOnClient battleClient { get; set; }

        internal BattleOnSever battleSever { get; private set; }

        /// <summary>
        /// 销毁
        /// </summary>
        internal void Destroy()
        {
            // Handlers are removed first, so messages arriving afterwards no longer reach this
            // room.
            RegisterHostHandlers(false);
            RegisterClientHandlers(false);
            BUNetManager.Instance.Disconnect();

            // playerInfos becomes null, so handlers still running after this would fail on it.
            playerInfos = null;
            localPlayerInfo = null;

            if (photosLoader != null)
            {
                photosLoader.Destroy();
                photosLoader = null;
            }

            battleClient.Destroy();
            battleSever.Destroy();
        }
        #region 消息监听

        /// <summary>
        /// 服务器注册消息监听
        /// </summary>
        /// <param name="b"></param>
        private void RegisterHostHandlers(bool b)
        {
            //收到任何客户端的playerinfo时，服务器更新设备表，然后广播
            if (b)
            {
                // Only the host's NetworkServer invokes this, with a PlayerInfo from any client.
                NetworkServer.RegisterHandler(CustomMsg.SendToServer, ServerAddPlayerAndBroadcast);
            }
            else
            {
                NetworkServer.UnregisterHandler(CustomMsg.SendToServer);
            }
        }

        /// <summary>
        /// 客户端注册消息监听
        /// </summary>
        /// <param name="b"></param>
        private void RegisterClientHandlers(bool b)
        {
            //收到服务器的广播，更新playerInfos
            if (BUNetManager.Instance.client != null)
            {
                if (b)
                {
                    // Client registration happens only when a client object already exists, and
                    // otherwise it is skipped silently.
                    BUNetManager.Instance.client.RegisterHandler(CustomMsg.SendToServer, ClientReceive);
                }
                else
                {
                    BUNetManager.Instance.client.UnregisterHandler(CustomMsg.SendToServer);
                }
            }
        }
        #endregion
        #region 消息处理
        /// <summary>
        /// 发送消息: 本地玩家信息信息
        /// </summary>
        internal void SendToServer()
        {
            BUNetManager.Instance.client.Send(CustomMsg.SendToServer, localPlayerInfo);
        }

        /// <summary>
        /// 服务器消息处理
        /// 服务器添加玩家信息，并广播
        /// </summary>
        /// <param name="netMsg"></param>
        private void ServerAddPlayerAndBroadcast(NetworkMessage netMsg)
        {
            //收到消息，添加设备信息
            PlayerInfo newPlayerInfo = netMsg.ReadMessage<PlayerInfo>();
            // The connection id is taken from the socket, not from the message, so clients cannot
            // choose it.
            int senderConnId = netMsg.conn.connectionId;
            newPlayerInfo.connId = senderConnId;

            //每个连接只保留一个玩家信息
            List<string> replacedIds = new List<string>();
            // Ids are collected first and removed afterwards, because removing during the foreach
            // would throw. Example: connection 3 held "A" and now sends "B", so "A" is removed and
            // "B" added. If "A" is sent again, its entry is just overwritten.
            foreach (var v in playerInfos.Values)
            {
                if (v.connId == senderConnId && v.playerId != newPlayerInfo.playerId)
                {
                    replacedIds.Add(v.playerId);
                }
            }
            for (int i = 0; i < replacedIds.Count; i++)
            {
                playerInfos.Remove(replacedIds[i]);
            }
            playerInfos[newPlayerInfo.playerId] = newPlayerInfo;

            //广播所有设备信息
            List<int> connIds = new List<int>();
            // NetworkServer.connections can hold null slots, and those are skipped.
            for (int i = 0; i < NetworkServer.connections.Count; i++)
            {
                if (NetworkServer.connections[i] != null)
                {
                    connIds.Add(NetworkServer.connections[i].connectionId);
                }
            }


            //send playerinfos
            PlayerInfos infos = PlayerInfos.ToPlayerInfos(playerInfos);
            // Each client, including the sender, receives the whole list instead of a change.
            for (int i = 0; i < connIds.Count; i++)
            {
                NetworkServer.SendToClient(connIds[i], CustomMsg.SendToServer, infos);
            }
        }

        /// <summary>
        /// 服务器消息处理
        /// 玩家断线
        /// </summary>
        /// <param name="netMsg"></param>
        internal void ServerLostPlayerAndBroadcast(NetworkMessage netMsg)
        {
            // Called with the message of a dropped connection. The first player found on that
            // connection is removed.
            int connId = netMsg.conn.connectionId;
            string playerId = null;
            // Reads the dictionary through Global's current room, which is expected to be this
            // instance.
            foreach (var v in Global.Instance.currRoom.playerInfos.Values)
            {
                if (v.connId == connId)
                {
                    playerId = v.playerId;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(playerId) && playerInfos.ContainsKey(playerId))
            {
                playerInfos.Remove(playerId);
            }

            //广播删除玩家
            PlayerInfos infos = PlayerInfos.ToPlayerInfos(playerInfos);
            // Iterates after the removal, so only players still listed are notified.
            foreach (var v in Global.Instance.currRoom.playerInfos.Values)
            {
                NetworkServer.SendToClient(v.connId, CustomMsg.SendToServer, infos);
            }
        }

        /// <summary>
        /// 客户端消息处理
        /// 收到其他玩家信息，更新信息
        /// </summary>
        /// <param name="netMsg"></param>
        private void ClientReceive(NetworkMessage netMsg)
        {
            PlayerInfos infos = netMsg.ReadMessage<PlayerInfos>();
            // Replaces the whole dictionary. Entries missing from the broadcast disappear locally.
            this.playerInfos = infos.ToDictionary();

            //发送事件：玩家信息更新
            EventManager.SendEvent(EventNames.OnPlayerInfosUpdate);
        }

        #endregion

        public class CustomMsg
        {
            /// <summary>
            /// Ids 200 to 207 must be the same on host and clients, since both sides register
            /// handlers by these numbers.
            /// </summary>
            internal const short SendToServer = 200;
            internal const short SendReadFight = 201;
            internal const short SendSente = 202;
            internal const short SendRound = 203;
            internal const short SendCurBout = 204;
            internal const short SendSurplusCardCount = 205;
            internal const short SendRoundEnd = 206;
            internal const short SendGameOver = 207;
        }

        public void SendMyRound()
        {
          

        }

        public void ReceiveOnSever(NetworkMessage message)
        {

            MyStruct msg = message.ReadMessage<MyStruct>();
            //轮询定位玩家对象
            for (int i = 0; i < NetworkServer.connections.Count; i++)
            {
                if (NetworkServer.connections[i] != null)
                {
                    int cid = NetworkServer.connections[i].connectionId;
                    //如果消息中的ID和服务器上注册的玩家id一致
                    if (cid == message.conn.connectionId)
                    {
                        msg.isWin = true;
                    }
                    else {
                        msg.isWin = false;
                    }
                }
            }

        }

        public void ReciveClientMyRound(NetworkMessage message)
        {

        }
        /// <summary>
        /// Message holding a single bool. Serialize and Deserialize must keep the same field order.
        /// </summary>
        public class MyStruct : MessageBase
        {
            public bool isWin;

            public override void Serialize(NetworkWriter writer)
            {
                writer.Write(isWin);
            }

            public override void Deserialize(NetworkReader reader)
            {
                isWin = reader.ReadBoolean();
            }
        }
    }
}
