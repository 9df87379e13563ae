/*
 * UNet message types for players. PlayerInfo is one player, which a client sends to the host.
 * PlayerInfos packs a whole dictionary into parallel arrays for broadcasting. Serialize and
 * Deserialize in each class must write and read fields in the same order, or every later field is
 * misread.
 */
using System.Collections.Generic;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Room
{
    public class PlayerInfo : MessageBase
    {
        public string playerId;

        public string playerPhotoUrl;

        public string userNickname;

        public bool isRoomCreater;//是否为房主

        /// <summary>
        /// Set by the host from the sending connection, so a client's own value is overwritten.
        /// </summary>
        public int connId;//连接ID

        public bool hasReady;

        #region PlayerInfo
        /// <summary>
        /// Compares with the static id set when NetRoom was built. A null playerId would throw
        /// here.
        /// </summary>
        public bool IsLocal { get { return playerId.Equals(Global.playerId); } }

        public void SetPhoto(Image image)
        {
            // Nothing happens once the room's loader has been destroyed and set to null.
            if (Global.Instance.currRoom.photosLoader != null)
            {
                Global.Instance.currRoom.photosLoader.LoadAndSetPhoto(image, playerPhotoUrl, userNickname, true);
            }
        }

        /// <summary>
        /// Write order is playerId, photo URL, nickname, creator flag, connId, ready flag, and
        /// Deserialize reads in the same order.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(playerId);
            writer.Write(playerPhotoUrl);
            writer.Write(userNickname);
            writer.Write(isRoomCreater);
            // Written as a packed unsigned value and cast back to int when read.
            writer.WritePackedUInt32((uint)connId);
            writer.Write(hasReady);
        }

        public override void Deserialize(NetworkReader reader)
        {
            playerId = reader.ReadString();
            playerPhotoUrl = reader.ReadString();
            userNickname = reader.ReadString();
            isRoomCreater = reader.ReadBoolean();
            connId = (int)reader.ReadPackedUInt32();
            hasReady = reader.ReadBoolean();
        }
        #endregion
    }

    /// <summary>
    /// Index i across all six arrays describes one player, so the arrays must stay equal in length.
    /// </summary>
    public class PlayerInfos : MessageBase
    {
        public string[] playerIds;
        public string[] playerPhotoUrls;
        public string[] userNicknames;
        public bool[] isRoomCreaters;
        public int[] connIds;
        public bool[] hasReadys;

        #region PlayerInfos
        public Dictionary<string, PlayerInfo> ToDictionary()
        {
            Dictionary<string, PlayerInfo> dict = new Dictionary<string, PlayerInfo>();
            // Uses playerIds' length. If another array is shorter, an IndexOutOfRangeException
            // follows.
            int count = this.playerIds.Length;
            for (int i = 0; i < count; i++)
            {
                PlayerInfo info = new PlayerInfo();
                info.playerId = playerIds[i];
                info.playerPhotoUrl = playerPhotoUrls[i];
                info.userNickname = userNicknames[i];
                info.isRoomCreater = isRoomCreaters[i];
                info.connId = connIds[i];
                info.hasReady = hasReadys[i];
                // Add throws on a repeated playerId, so the sender must not send duplicates.
                dict.Add(playerIds[i], info);
            }
            return dict;
        }

        public static PlayerInfos ToPlayerInfos(Dictionary<string, PlayerInfo> infoDict)
        {
            PlayerInfos infos = new PlayerInfos();
            // Array order follows the dictionary's enumeration order, and the index i ties all six
            // arrays together.
            int count = infoDict.Count;
            infos.playerIds = new string[count];
            infos.playerPhotoUrls = new string[count];
            infos.userNicknames = new string[count];
            infos.isRoomCreaters = new bool[count];
            infos.connIds = new int[count];
            infos.hasReadys = new bool[count];
            int i = 0;
            foreach (var v in infoDict.Values)
            {
                infos.playerIds[i] = v.playerId;
                infos.playerPhotoUrls[i] = v.playerPhotoUrl;
                infos.userNicknames[i] = v.userNickname;
                infos.isRoomCreaters[i] = v.isRoomCreater;
                infos.connIds[i] = v.connId;
                infos.hasReadys[i] = v.hasReady;
                i++;
            }
            return infos;
        }

        /// <summary>
        /// Arrays are written in field order, and Deserialize must read them back the same way.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            GeneratedNetworkCode._WriteArrayString_None(writer, playerIds);
            GeneratedNetworkCode._WriteArrayString_None(writer, playerPhotoUrls);
            GeneratedNetworkCode._WriteArrayString_None(writer, userNicknames);
            GeneratedNetworkCode._WriteArrayBoolean_None(writer, isRoomCreaters);
            GeneratedNetworkCode._WriteArrayInt32_None(writer, connIds);
            GeneratedNetworkCode._WriteArrayBoolean_None(writer, hasReadys);
        }

        public override void Deserialize(NetworkReader reader)
        {
            playerIds = GeneratedNetworkCode._ReadArrayString_None(reader);
            playerPhotoUrls = GeneratedNetworkCode._ReadArrayString_None(reader);
            userNicknames = GeneratedNetworkCode._ReadArrayString_None(reader);
            isRoomCreaters = GeneratedNetworkCode._ReadArrayBoolean_None(reader);
            connIds = GeneratedNetworkCode._ReadArrayInt32_None(reader);
            hasReadys = GeneratedNetworkCode._ReadArrayBoolean_None(reader);
        }
        #endregion
    }
}
