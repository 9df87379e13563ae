/*
 * Drives a two-player battle test scene: it caches the local and remote HP, attack, defence,
 * recovery and buff widgets, and redraws them when the event system reports actor property or buff
 * changes. Awake builds both UI sets before it subscribes the handlers, so every event finds its
 * widgets ready, and OnDestroy removes the same handlers. While offline, on-screen buttons either
 * host a LAN room or join one on the local machine. Once connected, a right click spawns the local
 * actor from a prefab path built from actorId.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
public class ActorTest : MonoBehaviour
{
    public Transform localPlayer;
    public Transform remotePlayer;

    /// <summary>
    /// Holds one player's widgets; index 0, 1 and 2 of each array always means the attack, defence
    /// and recovery row, and buffList keeps the names behind each row's buff label.
    /// </summary>
    class PlayerUI
    {
        public Image photo;
        public Slider sliderHP;
        public Slider[] sliders = new Slider[3];
        public Text textHP;
        public Text[] texts = new Text[3];
        public Text[] buffs = new Text[3];
        public List<string>[] buffList = new List<string>[3];
    }

    PlayerUI localPlayerUI;
    PlayerUI remotePlayerUI;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches through this field.
    /// </summary>
    internal static ActorTest instance;

    public string actorId = "1001";
    public string skillId = "2001";
    void Awake()
    {
        instance = this;
        // Each child lookup in Init uses a fixed name, so a renamed or missing child throws when
        // GetComponent is called on the null result.
        Init(ref localPlayerUI, localPlayer);
        Init(ref remotePlayerUI, remotePlayer);

        Res.ResManager.Instance.Init();

        BUNetManager.Instance.RegisterNetObjects("Prefabs/Battle/Actor");

        // Covers a scene loaded while a connection already exists, doing what ConnectedCallback
        // does for a new one.
        if (BUNetManager.Instance.IsConnected)
        {
            Debug.Log("IsConnected");
            BUNetManager.Instance.SetClientSceneReady();
        }
        EventManager.AddEventListener(EventNames.OnActorPropertiesUpdate, OnActorPropertiesUpdate);
        EventManager.AddEventListener(EventNames.AddOrRemoveBuff, AddOrRemoveBuff);
    }

    // Paired with the listeners added in Awake, so an unloaded scene leaves none behind.
    void OnDestroy()
    {
        EventManager.RemoveEventListener(EventNames.OnActorPropertiesUpdate, OnActorPropertiesUpdate);
        EventManager.RemoveEventListener(EventNames.AddOrRemoveBuff, AddOrRemoveBuff);
    }

    void Start()
    {
        Profiler.maxNumberOfSamplesPerFrame = -1;

        // Photos are set here rather than in Awake, after both UI sets exist, and only for the
        // room infos that are present.
        if (Global.Instance.currRoom != null)
        {
            if (Global.Instance.currRoom.localPlayerInfo != null)
            {
                Global.Instance.currRoom.localPlayerInfo.SetPhoto(localPlayerUI.photo);
            }
            if (Global.Instance.currRoom.remotePlayerInfo != null)
            {
                Global.Instance.currRoom.remotePlayerInfo.SetPhoto(remotePlayerUI.photo);
            }
        }
    }

    void Init(ref PlayerUI playerUI, Transform playerTrans)
    {
        playerUI = new PlayerUI();
        playerUI.photo = playerTrans.GetComponent<Image>();

        playerUI.sliderHP = playerTrans.FindChild("SliderHP").GetComponent<Slider>();
        playerUI.textHP = playerTrans.FindChild("SliderHP/Text").GetComponent<Text>();

        playerUI.sliders[0] = playerTrans.FindChild("SliderAtk").GetComponent<Slider>();
        playerUI.sliders[1] = playerTrans.FindChild("SliderDef").GetComponent<Slider>();
        playerUI.sliders[2] = playerTrans.FindChild("SliderRec").GetComponent<Slider>();

        playerUI.texts[0] = playerTrans.FindChild("SliderAtk/Text").GetComponent<Text>();
        playerUI.texts[1] = playerTrans.FindChild("SliderDef/Text").GetComponent<Text>();
        playerUI.texts[2] = playerTrans.FindChild("SliderRec/Text").GetComponent<Text>();

        playerUI.buffs[0] = playerTrans.FindChild("SliderAtk/Text2").GetComponent<Text>();
        playerUI.buffs[1] = playerTrans.FindChild("SliderDef/Text2").GetComponent<Text>();
        playerUI.buffs[2] = playerTrans.FindChild("SliderRec/Text2").GetComponent<Text>();
        playerUI.buffs[0].text = string.Empty;
        playerUI.buffs[1].text = string.Empty;
        playerUI.buffs[2].text = string.Empty;
        playerUI.buffList[0] = new List<string>();
        playerUI.buffList[1] = new List<string>();
        playerUI.buffList[2] = new List<string>();
    }

    /// <summary>
    /// Expects five entries in this order: the local-player flag, the row type from 1 to 3, add or
    /// remove, the buff name, then a text.
    /// </summary>
    void AddOrRemoveBuff(object[] parameters)
    {
        bool mine = (bool)parameters[0];
        int type = (int)parameters[1];
        bool isAdd = (bool)parameters[2];
        string buffName = (string)parameters[3];
        // Read but unused; the row shows buff names, not this text.
        string buffText = (string)parameters[4];
        if (mine)
        {
            SetBuffUI(localPlayerUI, type, isAdd, buffName);
        }
        else
        {
            SetBuffUI(remotePlayerUI, type, isAdd, buffName);
        }
    }

    /// <summary>
    /// Updates the list before checking the label, so the list stays correct even when the label
    /// has been destroyed. The label is then rebuilt from the whole list: with names A and B it
    /// reads "A B ". A type outside 1 to 3 throws when it indexes the arrays.
    /// </summary>
    void SetBuffUI(PlayerUI playerUI, int type, bool isAdd, string iconName)
    {
        if (isAdd)
        {
            playerUI.buffList[type - 1].Add(iconName);
        }
        else
        {
            // Removes only the first matching name, so a name added twice needs two removals.
            playerUI.buffList[type - 1].Remove(iconName);
        }
        if (!playerUI.buffs[type - 1])
        {
            return;
        }
        playerUI.buffs[type - 1].text = string.Empty;
        foreach (var buffIconName in playerUI.buffList[type - 1])
        {
            playerUI.buffs[type - 1].text += buffIconName + " ";
        }
    }

    void OnActorPropertiesUpdate(object[] parameters)
    {
        bool mine = (bool)parameters[0];
        int hpMax = (int)parameters[1];
        int hp = (int)parameters[2];
        int atk = (int)parameters[3];
        int def = (int)parameters[4];
        int rec = (int)parameters[5];

        PlayerUI playerUI = null;
        if (mine)
        {
            playerUI = localPlayerUI;
        }
        else
        {
            playerUI = remotePlayerUI;
        }

        // Unity's null check also catches a destroyed Text, which stops the whole update for this
        // player.
        if (!playerUI.texts[0])
        {
            return;
        }

        // Uses float division, e.g. hp 350 of hpMax 500 gives 0.7. A zero hpMax yields infinity or
        // NaN rather than an exception.
        playerUI.sliderHP.value = (float)hp / (float)hpMax;
        playerUI.textHP.text = hp.ToString();

        playerUI.sliders[0].value = atk / 1000f;
        playerUI.texts[0].text = atk.ToString();

        // Defence is capped before both its slider and its label, so a def of 1500 shows as 1000
        // and fills the slider at 1.0.
        if (def > 1000)
        {
            def = 1000;
        }
        playerUI.sliders[1].value = def / 1000f;
        playerUI.texts[1].text = def.ToString();

        playerUI.sliders[2].value = rec / 1000f;
        playerUI.texts[2].text = rec.ToString();
    }

    public void Attack()
    {
        // Runs the skill named by skillId through the combat component of the currently controlled
        // actor.
        SolreTor.Actor.MyCtrlActor.actorCombat.ExecuteSkill(skillId);
    }

    public void Exit()
    {
        BUNetManager.Instance.Disconnect();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            // With the default actorId this becomes "Prefabs/Battle/Actor/1001", under the folder
            // registered in Awake.
            string actorPath = "Prefabs/Battle/Actor/" + actorId;
            Debug.Log("Actor Path:" + actorPath);
            BUNetManager.Instance.CreateLocalPlayer(actorPath, Vector3.zero, Quaternion.identity);
        }
    }

    void OnGUI()
    {
        // The buttons are shown only while disconnected, so they vanish once a host or join
        // succeeds.
        if (!BUNetManager.Instance.IsConnected)
        {
            GUILayout.BeginHorizontal();
            if (GUI.Button(new Rect(0, 0, 200, 50), "Create"))
            {
                CreateRoom();
            }
            if (GUI.Button(new Rect(0, 60, 200, 50), "Join"))
            {
                JoinRoom();
            }
            GUILayout.EndHorizontal();
        }
    }

    void CreateRoom()
    {
        // Uses the same connected and disconnected callbacks as JoinRoom; the last two report
        // clients joining and leaving this host.
        BUNetManager.Instance.CreateLanHost("21313", "无敌幸运星的房间", "map01", 2,
            new BUNetManager.DelegateMsg(ConnectedCallback),
            new BUNetManager.DelegateMsg(DisconnectedCallback),
            new BUNetManager.DelegateMsg(OnServerJoinedClient),
            new BUNetManager.DelegateMsg(OnServerLostClient)
            );
    }
    void OnServerJoinedClient(NetworkMessage netMsg)
    {
        Debug.Log("有玩家进来");
    }
    void JoinRoom()
    {
        // The final two callbacks handle a full room and being kicked, events that only the
        // joining side receives.
        BUNetManager.Instance.ConnectToLanHost("127.0.0.1",
            new BUNetManager.DelegateMsg(ConnectedCallback),
            new BUNetManager.DelegateMsg(DisconnectedCallback),
            new BUNetManager.DelegateMsg(RoomIsFullCallback),
            new BUNetManager.DelegateMsg(BeKickOutCallback)
            );
    }

    void ConnectedCallback(NetworkMessage netMsg)
    {
        // Marks the client scene ready, whether this side hosted or joined.
        BUNetManager.Instance.SetClientSceneReady();
    }
    void DisconnectedCallback(NetworkMessage netMsg)
    {
        Debug.Log("已端开连接");
    }
    void OnServerLostClient(NetworkMessage netMsg)
    {
        Debug.Log("有玩家离开");
    }
    void RoomIsFullCallback(NetworkMessage netMsg)
    {
        Debug.Log("房间已满");
    }
    void BeKickOutCallback(NetworkMessage netMsg)
    {
        Debug.Log("我被踢了");
    }
}
