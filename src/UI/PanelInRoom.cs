/*
 * Shows the two player slots and the ready button of a joined room, and redraws them whenever the
 * OnPlayerInfosUpdate event fires. Awake links each ActorHead back to this panel so that Init can
 * reach the placeholder sprite, and it registers the listener that OnDestroy removes. On each
 * update both heads are reset, then each player in the current room fills the creator slot or the
 * other slot. The count of ready players decides whether to move on to the fight scene. Out stops
 * the broadcast, drops the connection and discards the room data before hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PanelInRoom : MonoBehaviour
    {
        [System.Serializable]
        public class ActorHead
        {
            public Image photo;
            public Text name;
            public Text stateText;

            /// <summary>
            /// Assigned in Awake; Init reads wenhao through it, so Awake must run before any Init
            /// call.
            /// </summary>
            internal PanelInRoom panelInRoom;

            internal void Init()
            {
                photo.sprite = panelInRoom.wenhao;
                name.text = string.Empty;
                stateText.text = "等待加入";
            }

            /// <summary>
            /// A ready player always gets the ready text; a player who is not ready gets one text
            /// when local and another when remote.
            /// </summary>
            internal void SetInfo(Room.PlayerInfo playerInfo)
            {
                playerInfo.SetPhoto(photo);
                name.text = playerInfo.userNickname;
                if (playerInfo.hasReady == false)
                {
                    if (playerInfo.IsLocal)
                    {
                        stateText.text = "未准备";
                    }
                    else
                    {
                        stateText.text = "等待准备";
                    }
                }
                else
                {
                    stateText.text = "已准备";
                }
            }
        }

        public Sprite wenhao;

        public Image btnConfirm;

        public ActorHead actorA;
        public ActorHead actorB;


        void Awake()
        {
            actorA.panelInRoom = this;
            actorB.panelInRoom = this;

            EventManager.AddEventListener(EventNames.OnPlayerInfosUpdate, new Delegate(OnPlayerInfosUpdate));
        }

        void OnDestroy()
        {
            EventManager.RemoveEventListener(EventNames.OnPlayerInfosUpdate, new Delegate(OnPlayerInfosUpdate));
        }

        internal void In()
        {
            this.gameObject.SetActive(true);
        }

        void OnPlayerInfosUpdate(object[] parameters)
        {
            // Both slots are reset first, so a slot whose player has left shows the empty waiting
            // state instead of stale data.
            actorA.Init();
            actorB.Init();
            int readyCount = 0;
            foreach (var item in Global.Instance.currRoom.playerInfos.Values)
            {
                // The creator always goes to slot A and any other player to slot B; with several
                // non-creators, the last one enumerated wins.
                if (item.isRoomCreater)
                {
                    actorA.SetInfo(item);
                }
                else
                {
                    actorB.SetInfo(item);
                }
                if (item.IsLocal == false)
                {
                    Global.Instance.currRoom.remotePlayerInfo = item;
                }
                if (item.hasReady == true)
                {
                    readyCount += 1;
                }
                if (item.IsLocal)
                {
                    // The confirm image stays enabled only while the local player is not ready.
                    btnConfirm.enabled = item.hasReady == false; 
                }
            }

            // Two ready players, for example both the creator and the guest, start the fight.
            if (readyCount >= 2)
            {
                SceneRoom.instance.GotoFightScene();
            }
        }

        void Update()
        {
            // In the editor, the right mouse button skips the ready check and jumps straight to
            // the fight scene.
            if (Application.isEditor && Input.GetMouseButtonDown(1))
            {
                SceneRoom.instance.GotoFightScene();
            }
        }

        internal void Out()
        {
            HostBroadcast.Instance.StopBroadcast();
            BUNetManager.Instance.Disconnect();
            Global.Instance.DestroyRoom();
            this.gameObject.SetActive(false);

        }

        public void Confirm()
        {
            Global.Instance.currRoom.localPlayerInfo.hasReady = true;
            Global.Instance.currRoom.SendToServer();
        }

        public void Back()
        {
            Out();
            SceneRoom.instance.panelRoomList.In();
        }

    }
}
