/*
 * Controls the room scene: it switches between the room list and the in-room panels, creates or
 * joins a LAN room through BUNetManager, and picks the AR or MR battle view. A static instance set
 * in Awake lets the panels and rows call back into it. Creating and joining both pass OnConnected,
 * which hides the list, shows the room panel, builds the room data and, on the host, starts
 * broadcasting. A join that has not connected within two seconds is abandoned by disconnecting.
 * GotoFightScene stops broadcasting on the host and loads the battle scene for the selected view
 * mode.
 */
using UnityEngine;
using Scene;
using UnityEngine.Networking;

namespace UI
{
    public class SceneRoom : MonoBehaviour
    {
        internal static SceneRoom instance;

        public PanelRoomList panelRoomList;

        public PanelInRoom panelInRoom;

        void Awake()
        {
            instance = this;
        }


        void Start()
        {
            // The room panel is torn down first, which also stops the broadcast, disconnects and
            // discards any room data before the list is shown.
            panelInRoom.Out();
            panelRoomList.In();
            InitBattleSeeMode();
        }

        public void CreateRoom()
        {
            // Slashes in the avatar URL are swapped for the xiegang token before being advertised;
            // RoomItem swaps them back.
            string url = Account.AccountManager.Instance.HeadImgUrl.Replace("/", "xiegang");
            string hostName = Account.AccountManager.Instance.UserNickname + "的房间";
            BUNetManager.Instance.CreateLanHost(url, hostName, "1V1", 2, OnConnected, OnDisconnceted, OnServerJoinedClient, OnServerLostClient);
        }

        internal void JoinRoom(string ip)
        {
            BUNetManager.Instance.ConnectToLanHost(ip, OnConnected, OnDisconnceted,OnRoomFull,OnBeKickOut);

            // OnConnected clears this flag; if it is still set when GiveUpJoinRoom runs two
            // seconds later, the attempt is dropped.
            canJoinRoomTimeOut = true;
            Invoke("GiveUpJoinRoom", 2f);
        }

        void GiveUpJoinRoom()
        {
            if (canJoinRoomTimeOut)
            {
                BUNetManager.Instance.Disconnect();
            }
        }

        bool canJoinRoomTimeOut;
        void OnConnected(NetworkMessage netMsg)
        {
            canJoinRoomTimeOut = false;
            instance.panelRoomList.Out();
            instance.panelInRoom.In();
            Global.Instance.CreateRoom();
            if (BUNetManager.Instance.IsHost)
            {
                HostBroadcast.Instance.StartBroadcast();
            }
        }

        void OnDisconnceted(NetworkMessage netMsg)
        {
            // The alert appears only in the room scene while the room panel is showing, so a
            // disconnect after leaving the room shows nothing.
            if(SceneManager.Instance.currSceneEnum == SceneManager.SceneEnum.Room 
                && instance.panelInRoom.gameObject.activeInHierarchy)
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "房间已断开", BackToRoomList);
            }
        }
        void OnRoomFull(NetworkMessage netMsg)
        {
            BackToRoomList();
        }
        void OnBeKickOut(NetworkMessage netMsg)
        {

        }

        void OnServerJoinedClient(NetworkMessage netMsg)
        {
        }
        void OnServerLostClient(NetworkMessage netMsg)
        {
            Global.Instance.currRoom.ServerLostPlayerAndBroadcast(netMsg);
        }

        void BackToRoomList()
        {
            instance.panelInRoom.Out();
            instance.panelRoomList.In();
        }

        internal void GotoFightScene()
        {
            if (BUNetManager.Instance.IsHost)
            {
                HostBroadcast.Instance.StopBroadcast();
            }
            if (Global.Instance.currBattleSeeMode == Global.BattleSeeMode.MR)
            {
                SceneManager.Instance.LoadScene(SceneManager.SceneEnum.BattleOnline_MR);
            }
            else
            {
                SceneManager.Instance.LoadScene(SceneManager.SceneEnum.BattleOnline_AR);
            }
            
        }

        public GameObject ar_img;
        public GameObject mr_img;
        void InitBattleSeeMode()
        {
            if (Global.Instance.currBattleSeeMode == Global.BattleSeeMode.AR)
            {
                mr_img.SetActive(false);
                ar_img.SetActive(true);
            }
            else
            {
                mr_img.SetActive(true);
                ar_img.SetActive(false);
            }
            
        }

        public void Btn_SelectBattleSeeMode()
        {
            if (Global.Instance.currBattleSeeMode == Global.BattleSeeMode.AR)
            {
                mr_img.SetActive(true);
                ar_img.SetActive(false);
                Global.Instance.currBattleSeeMode = Global.BattleSeeMode.MR;
            }
            else
            {
                mr_img.SetActive(false);
                ar_img.SetActive(true);
                Global.Instance.currBattleSeeMode = Global.BattleSeeMode.AR;
            }
        }
    }
}
