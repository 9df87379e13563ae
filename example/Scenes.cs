// The scenes: which of the game's MonoBehaviours each scene holds and the named objects its code looks up.
// Scene art is not here: every scene object is blank and grows what the code asks of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Scenes
    {
        // The battle scenes' objects: HUD before BattleManager (its OnEnable needs BattleUIManager awake), the board target
        // with PlayerControl, its effect transforms, hit boxes and card targets (named by card id).
        const string PC = "Board/PlayerControl/";
        static readonly string[] Battle = new[] { "ARCamera: Camera Vuforia.VuforiaBehaviour", "Canvas: Canvas CanvasScaler",
            "Canvas/BattleUI: BattleUIManager", "Canvas/BattleUI/_vitory_obj: UI_BattleVictory", "Canvas/BattleUI/_defeat_obj:",
            "Canvas/Sent: UI_sent", "Canvas/Sent/_zheng_obj:", "Canvas/Sent/_fan_obj:", "Canvas/Setup: UI_BattleSetup", "Canvas/Setup/_setup_obj:",
            "Battle: BattleManager", "Battle/_debugCanvas_Obj: UI_DebugManager",
            "Board: Vuforia.ImageTargetBehaviour MapTrackableEventHandler", "Board/PlayerControl: PlayerControl", PC + "_VirtualButton: Vuforia.VirtualButtonBehaviour" }
            .Concat(new[] { "_ui_myPlayer", "_ui_oppoPlayer" }.SelectMany(p => new[] { "Canvas/BattleUI/" + p + ": UI_playerBattleInfo",
                "Canvas/BattleUI/" + p + "/_uiCardCountControl: UI_CardCountControl" }.Concat(Enumerable.Range(1, 5)
                .Select(i => "Canvas/BattleUI/" + p + "/_uiCardCountControl/" + i + ": UI_CardCountItem"))))
            .Concat(new[] { "_sceneControlTransform", "_actorControlTransform", "_sureControlTransform", "_skillControlTransform", "_DiscardControlTransform" }
                .Select(t => PC + t + "/Effect: ParticleSystem"))
            .Concat(new[] { "Scene", "Actor", "Sure", "Skill", "Discard" }.Select(b => PC + b + "Box: BoxCollider " + b + "HitBoxCollider"))
            .Concat(new[] { PC + "_sceneImageTargets_Obj/0: Vuforia.ImageTargetBehaviour ScenesTrackableEventHandler" })
            .Concat(new[] { "1001", "1003" }.Select(id => PC + "_actorImageTargets_Obj/" + id + ": Vuforia.ImageTargetBehaviour ActorTrackableEventHandler"))
            .Concat(Enumerable.Range(2001, 6).Select(id => PC + "_skillImageTargets_Obj/" + id + ": Vuforia.ImageTargetBehaviour SkillCardTrackableEventHandler"))
            .ToArray();

        // scene -> "path under the scene: components"; reference fields are wired to the scene's own object of that type.
        public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
        {
            { "Entry", new[] { "Canvas: Canvas CanvasScaler", "Canvas/Entry: UI.SceneEntryUIManager" } },
            { "Lobby", new[] { "Canvas: Canvas CanvasScaler", "Canvas/Lobby: UI.SceneLobby UI_OpenDebug",
                "Canvas/Up: UI.PanelLobbyUp", "Canvas/Main: UI.PanelLobbyMain", "Canvas/Bottom: UI.PanelLobbyBottom" } },
            { "Room", new[] { "Canvas: Canvas CanvasScaler", "Canvas/Room: UI.SceneRoom",
                "Canvas/Room/RoomList: UI.PanelRoomList", "Canvas/Room/RoomList/remind: Transform", "Canvas/Room/RoomList/content: RectTransform",
                "Canvas/Room/RoomList/content/RoomItem: RectTransform UI.RoomItem",
                "Canvas/Room/InRoom: UI.PanelInRoom", "Canvas/Room/Main: UI.PanelRoomMain" } },
            { "Activate", new[] { "Canvas: Canvas CanvasScaler", "Canvas/Dialog: Activate.Dialog",
                "Scanner: Activate.ActivationController UI.PanelScanner CameraQRCodeScanner", "Back: UI.SceneActivateManager" } },
            { "Show", new[] { "ARCamera: Camera Vuforia.VuforiaBehaviour Autofocus",
                "Show: UI_ShowManager _arCamera_obj=ARCamera _uiCanvas=Show/Canvas _alltag=ImageTargets", "Show/Canvas: Canvas CanvasScaler",
                "ImageTargets/1001: Vuforia.ImageTargetBehaviour TrackableListener", "ImageTargets/1003: Vuforia.ImageTargetBehaviour TrackableListener",
                "CloudReco: Vuforia.CloudRecoBehaviour MyCloudRecoEventHandler imageTargetPrefab=CloudReco/ImageTarget",
                "CloudReco/ImageTarget: Vuforia.ImageTargetBehaviour CloudTargetResult" } },
            { "ActorTest", new[] { "Canvas: Canvas CanvasScaler", "ActorTest: ActorTest", "ActorHolder:" } },
            { "BattleOnline_AR", Battle },
            { "BattleOnline_MR", Battle.Concat(new[] { "ARCamera: Vuforia.DigitalEyewearBehaviour EyewearSwitcher EyewearSwitcherPortraint",
                "ARCamera/sightBeadL:", "ARCamera/sightBeadR:", "ARCamera/StereoCameraRight: Camera" }).ToArray() },
        };

        // The fighters' holder (the board's _actorControlTransform, ActorTest's ActorHolder): the enemy 1.2 ahead of mine
        // stands 12 units away, as the skills' flash (2.5 in front of the target, 5 with none) and attack range (8) measure.
        static readonly Vector3 FightersScale = new Vector3(10f, 10f, 10f);

        public static void Build(string scene)
        {
            Prefabs();
            string[] entries;
            if (!Table.TryGetValue(scene, out entries)) { Debug.LogError("No scene " + scene); return; }
            var made = new List<Component>();
            var roots = new List<GameObject>();
            var links = new List<KeyValuePair<GameObject, string>>();
            foreach (var entry in entries)
            {
                int colon = entry.IndexOf(':');
                var go = Path(entry.Substring(0, colon), roots);
                foreach (var name in entry.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (name.Contains("=")) links.Add(new KeyValuePair<GameObject, string>(go, name));
                    else made.Add(go.AddComponent(Find(name)));
            }
            foreach (var c in made) Wire(c, made);
            foreach (var l in links) Link(l.Key, l.Value.Split('='), roots);
            if (scene.StartsWith("BattleOnline")) Board(made);
            if (scene == "ActorTest") Path("ActorHolder", roots).transform.localScale = FightersScale;
            foreach (var go in roots) { EngineHost.MakeBlank(go); go.SetActive(true); }
        }

        // The board's art: camera above it, hit boxes flat on it on their layers, card targets knowing their card id.
        static void Board(List<Component> made)
        {
            made.OfType<Vuforia.VuforiaBehaviour>().First().transform.position = new Vector3(0f, 3f, -2f);
            var boxes = new Dictionary<Type, string> { { typeof(SceneHitBoxCollider), "SCENEFIELD 0 0.6" },
                { typeof(ActorHitBoxCollider), "ACTORFIELD 0 0" }, { typeof(SureHitBoxCollider), "SUREFIELD 0.4 0" },
                { typeof(SkillHitBoxCollider), "SKILLFIELD -0.4 0" }, { typeof(DiscardHitBoxCollider), "DISCARDFIELD -0.4 -0.4" } };
            foreach (var h in made.OfType<HitBoxCollider>())
            {
                var b = boxes[h.GetType()].Split(' ');
                h.gameObject.layer = LayerMask.NameToLayer(b[0]);
                h.transform.localPosition = new Vector3(float.Parse(b[1]), 0f, float.Parse(b[2]));
                h.transform.localScale = new Vector3(0.3f, 0.02f, 0.3f);
            }
            made.OfType<PlayerControl>().First()._actorControlTransform.localScale = FightersScale;
            foreach (var a in made.OfType<ActorTrackableEventHandler>()) a._cardId = int.Parse(a.name);
            foreach (var k in made.OfType<SkillCardTrackableEventHandler>()) k._cardID = int.Parse(k.name);
            foreach (var c in made.OfType<UI_CardCountControl>()) c.CardCountList = made.OfType<UI_CardCountItem>().Where(i => i.transform.parent == c.transform).ToList();
            // Shown later: the coin's faces, the result panels, the settings panel, the eyewear sight beads.
            var ui = made.OfType<BattleUIManager>().First();
            var sent = made.OfType<UI_sent>().First();
            foreach (var go in new[] { ui._vitory_obj, ui._defeat_obj, sent._zheng_obj, sent._fan_obj, made.OfType<UI_BattleSetup>().First()._setup_obj }
                .Concat(made.OfType<EyewearSwitcher>().SelectMany(e => new[] { e.sightBeadL, e.sightBeadR }))) go.SetActive(false);
        }

        // The fighter prefabs as their art is made for the code: MyActor (its properties, network, combat and state parts),
        // an enabled box collider on the root for bullets, and skill configs 0 normal attack, 1-3 the attack skills', 4 the
        // combo's, 5 chant, 6 flash. Attack configs hold a body effect (0), a bullet from a fire point (1), a hit effect (2)
        // and two body effects (3, 4: trails, or the bolt's hit); the combo holds its one buff effect; the chant one effect
        // with no particle; the flash one body effect.
        static void Prefabs()
        {
            string[] anims = { "attack", "skill1", "skill2", "skill3", "skill4", "chant", "flash" };
            foreach (var prefab in Resources.LoadAll<GameObject>("Prefabs/Battle/Actor"))
            {
                prefab.GetComponent<Room.MyActor>();
                var combat = prefab.GetComponent<SolreTor.ActorCombat>();
                if (combat.skillConfigs.Count > 0) continue;
                prefab.GetComponent<BoxCollider>().enabled = true;
                Transform root = prefab.transform;
                for (int i = 0; i < anims.Length; i++)
                {
                    var config = new SolreTor.ActorCombat.SkillConfig { animName = anims[i] };
                    Func<bool, float, SolreTor.ActorCombat.Effect> effect = (mounted, delay) => new SolreTor.ActorCombat.Effect
                    {
                        particle = mounted ? root.Find(anims[i] + config.effects.Count).gameObject
                            : Resources.Load<GameObject>("Effects/" + prefab.name + "/" + anims[i] + config.effects.Count),
                        spawnDelay = delay, lifeTime = 0.5f, flySpeed = 10f,
                    };
                    if (i == 4) config.effects.Add(effect(false, 0.2f));
                    else if (i == 5) config.effects.Add(new SolreTor.ActorCombat.Effect { spawnDelay = 0.3f, flySpeed = 10f });
                    else if (i == 6) config.effects.Add(effect(true, 0f));
                    else
                    {
                        config.effects.Add(effect(true, 0.1f));
                        config.effects.Add(effect(false, 0.3f));
                        config.effects[1].createPoint = root.Find("firePoint");
                        config.effects.Add(effect(false, 0.1f));
                        config.effects.Add(effect(true, 0f));
                        config.effects.Add(effect(true, 0f));
                    }
                    combat.skillConfigs.Add(config);
                }
            }
        }

        static GameObject Path(string path, List<GameObject> roots)
        {
            Transform parent = null;
            foreach (var part in path.Split('/'))
            {
                var t = parent == null ? roots.Select(r => r.transform).FirstOrDefault(r => r.name == part) : parent.Find(part);
                if (t == null)
                {
                    var go = new GameObject(part);
                    if (parent == null) { go.SetActive(false); roots.Add(go); }
                    else go.transform.SetParent(parent, false);
                    t = go.transform;
                }
                parent = t;
            }
            return parent.gameObject;
        }

        public static Type Find(string name)
        {
            foreach (var asm in new[] { typeof(BSceneLoading).Assembly, typeof(Object).Assembly })
            {
                var t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name) ?? asm.GetType("UnityEngine.UI." + name);
                if (t != null) return t;
            }
            throw new ArgumentException("No type " + name);
        }

        // "field=path": a GameObject or Transform field of the object's components takes the scene object at that path.
        static void Link(GameObject go, string[] link, List<GameObject> roots)
        {
            var target = Path(link[1], roots);
            foreach (var c in go.transform.GetComponents<MonoBehaviour>())
            {
                var f = c.GetType().GetField(link[0], BindingFlags.Instance | BindingFlags.Public);
                if (f != null) f.SetValue(c, f.FieldType == typeof(Transform) ? (object)target.transform : target);
            }
        }

        // A public reference field takes the scene's own object of its type, else a blank grows in its place.
        static void Wire(Component c, List<Component> made)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var named = c.transform.Find(f.Name);
                if (named != null && f.FieldType == typeof(GameObject)) f.SetValue(c, named.gameObject);
                else if (named != null && typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(c, named.GetComponents<Component>().FirstOrDefault(f.FieldType.IsInstanceOfType));
                if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(c) as Object) continue;
                var own = made.FirstOrDefault(m => m != c && f.FieldType.IsInstanceOfType(m));
                if (own != null) f.SetValue(c, own);
            }
        }
    }
}
