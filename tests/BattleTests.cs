// Tests of the battle scenes (BattleOnline_AR / BattleOnline_MR): one player in this process (the host with its local
// client), two players each in their own process and network namespace. What lies behind the card-activation check
// starts from the state it leads to; the check itself stays in force.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using EVRITRO;
using UnityEngine;
using Xunit;

/// <summary>
/// Manager, Data and Ui fetch the battle singletons on every read, so after a scene load they reach
/// the new scene's objects.
/// </summary>
public class BattleTests
{
    static BattleManager Manager { get { return BattleManager.GetBattleManager; } }
    static BattleFightData Data { get { return BattleFightData.GetBattleFightDataManager; } }
    static BattleUIManager Ui { get { return BattleUIManager.GetBattleUiManager; } }

    // A member path from a type's statics, e.g. Get(typeof(Global), "Instance.currRoom").
    static object Get(Type t, string path)
    {
        object o = null;
        foreach (var n in path.Split('.'))
        {
            const BindingFlags all = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var f = t.GetField(n, all);
            o = f != null ? f.GetValue(o) : t.GetProperty(n, all).GetValue(o, null);
            if (o == null) return null;
            t = o.GetType();
        }
        return o;
    }

    // One player's battle, started from the state the room leads to: logged in, through the lobby, a LAN host
    // (server and local client) with its room.
    static void Battle(string scene = "BattleOnline_AR", params string[] lobby)
    {
        Host.Boot("Entry");
        // Destroys any room a previous test left before logging in again.
        Host.Do("call Global Instance.DestroyRoom", "press UI.SceneEntryUIManager BtnClickActionHandler WeChatLogin");
        Assert.True(Host.Until(() => Host.Shows("panelStartGamePanel")));
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        // Points at -1 mean the lobby has not shown them yet.
        Assert.True(Host.Until(() => Host.Shows("scene Lobby") && Point() >= 0));
        // Extra lobby inputs, such as the debug panel's opening button.
        Host.Do(lobby);
        var net = BUNetManager.Instance;
        // The LAN host takes the port after Host.Port.
        net.port = Host.Port + 1;
        net.CreateLanHost("", "test", "1V1", 2, null, null, null, null);
        Assert.True(Host.Until(() => net.IsConnected, 5));
        Host.Do("call Global Instance.CreateRoom");
        // Loads the battle scene directly, skipping the room screens that TwoPlayers goes through.
        BSceneLoading.LoadScene(scene);
        Assert.True(Host.Until(() => Manager != null && Manager.GetBattleSystem != null, 5));
    }

    // The points the lobby shows (-1 until shown).
    static int Point()
    {
        // Matches the screen line /Canvas/Up/pointText "N".
        var m = System.Text.RegularExpressions.Regex.Match(Host.Screen(), "/Canvas/Up/pointText \"(\\d+)\"");
        return m.Success ? int.Parse(m.Groups[1].Value) : -1;
    }

    // The board and the scene card scanned: the battle asks for the hero.
    static void ToHeroScan()
    {
        // The board sits at the origin and the scene card at z 0.6, its field. At z 0 the scene
        // card is not taken.
        Host.Do("card show Board 0 0 0", "card show 0 0 0.01 0.6", "wait 1.2");
        Assert.Equal(BattleState.Battle_ScanActor, Manager.CurrentState);
    }

    static int Cards(string player, string screen)
    {
        // One screen line ending in _hasCard_obj is shown for each card in that player's hand.
        return screen.Split('\n').Count(l => l.StartsWith("/Canvas/BattleUI/" + player + "/_uiCardCountControl/") && l.EndsWith("/_hasCard_obj"));
    }

    [Fact]
    public void BattleStartsAskingForTheBoard()
    {
        Battle();
        Assert.Equal(BattleState.Battle_ScanMap, Manager.CurrentState);
        Assert.True(UnityEngine.Networking.ClientScene.ready);
        Assert.Equal("请扫描战斗盘", Ui._tips_tx.text);
        // The same prompt stands in both the tip text and the message text.
        Assert.Equal("请扫描战斗盘", Ui._tx.text);
        // A scene card with no board leaves the battle waiting for the board.
        Host.Do("card show 0 0 0.01 0.6", "wait 1.5");
        Assert.Equal(BattleState.Battle_ScanMap, Manager.CurrentState);
    }

    [Fact]
    public void BoardThenSceneCardOnItsFieldLeadToHeroScan()
    {
        Battle();
        Host.Do("card show Board 0 0 0");
        Assert.Equal(BattleState.Battle_ScanScene, Manager.CurrentState);
        Assert.Equal("请扫描场景卡", Ui._tips_tx.text);
        Host.Do("card show 0 0 0.01 0", "wait 0.5");
        // At z 0, off its field, the scene card changes nothing.
        Assert.Equal(BattleState.Battle_ScanScene, Manager.CurrentState);
        Host.Do("card move 0 0 0.01 0.6");
        Assert.Equal("识别成功", Ui._tx.text);
        // The board is hidden and shown again before the wait that reaches hero scan.
        Host.Do("card hide Board", "card show Board", "wait 1");
        Assert.Equal(BattleState.Battle_ScanActor, Manager.CurrentState);
        Assert.Equal("请扫描角色卡", Ui._tips_tx.text);
    }

    [Fact]
    public void HeroCardOnItsFieldMeetsTheActivationCheck()
    {
        Battle();
        ToHeroScan();
        // Off its field at -0.4, the hero card does not yet meet the activation check.
        Host.Do("card show 1003 -0.4 0.01 -0.4", "wait 0.5");
        Assert.False(Host.Shows("该卡片未激活"));
        Host.Do("card move 1003 0 0.01 0", "wait 1.5");
        // On its field the check refuses the card. No hero is loaded, and the host does not report
        // ready.
        Assert.Contains("\"该卡片未激活\n请到激活系统激活该卡片！\"", Host.Screen());
        Assert.Equal(BattleState.Battle_ScanActor, Manager.CurrentState);
        Assert.Null(Host.Live<Room.MyActor>());
        Assert.False((bool)Get(typeof(Global), "Instance.currRoom.battleSever._hostReady"));
    }

    [Fact]
    public void HeroBehindTheCheckTakesTheTableValuesAndReportsReady()
    {
        Battle();
        ToHeroScan();
        // Loading the model and sending ready directly stand for what a passed check leads to.
        Host.Do("call PlayerControl LoadActorModel 1003", "call Global Instance.currRoom.battleClient.SendReady", "wait 0.3");
        var hero = Host.Live<Room.MyActor>();
        Assert.Equal("_actorControlTransform", hero.transform.parent.name);
        Assert.Equal(new Vector3(0.1f, 0.1f, 0.1f), hero.transform.localScale);
        Assert.Same(hero, SolreTor.Actor.MyCtrlActor);
        // Hero 1003's table values: HP 480, Atk 90, Def 20, Rec 10.
        Assert.Equal(new[] { "480", "攻击：90", "防御：20", "回复：10" }, new[] { Ui._ui_myPlayer._actorHp_tx.text,
            Ui._ui_myPlayer._actorAtk_tx.text, Ui._ui_myPlayer._actorDef_tx.text, Ui._ui_myPlayer._actorRec_tx.text });
        Assert.True((bool)Get(typeof(Global), "Instance.currRoom.battleSever._hostReady"));
        // Only the host has reported, so the guest is not ready.
        Assert.False((bool)Get(typeof(Global), "Instance.currRoom.battleSever._guestReady"));
    }

    [Fact]
    public void SkillBehindTheCheckRunsAndEndsMyBout()
    {
        Battle();
        ToHeroScan();
        Host.Do("call PlayerControl LoadActorModel 1001", "wait 0.2");
        // Five cards in hand. The decrement below leaves the 4 that the screen must show.
        Data.MySurplusCardCount = 5;
        Manager.SetPerformTransition(BattleState.Battle_ScanSkill);
        Assert.Equal("请扫描技能卡", Ui._tips_tx.text);
        // The skill card's state after the check: out of the hand, the count sent, the skill cast.
        Data.MySurplusCardCount--;
        Host.Do("call PlayerControl StopCheckSkillStatus", "call BattleUIManager UpdateMyCard",
            "call Global Instance.currRoom.battleClient.SendCardCount", "call SolreTor.Actor MyCtrlActor.actorCombat.ExecuteSkill 2001");
        Assert.Equal(4, Cards("_ui_myPlayer", Host.Screen()));
        // Skill 2001 puts one icon under the attack-buff row.
        Assert.Equal(1, Ui._ui_myPlayer._atkBuffTransform.childCount);
        Live<PlayerControl>()._VirtualButton.Pressed = true;
        // While the virtual button stays pressed, the state holds at BackByMyBout, as the same
        // check one second later shows. Its release moves to MyBout_End.
        Assert.True(Host.Until(() => Manager.CurrentState == BattleState.Battle_BackByMyBout, 5));
        Assert.Equal("请将技能卡移开到对战盘旁边", Ui._tips_tx.text);
        Host.Do("wait 1");
        Assert.Equal(BattleState.Battle_BackByMyBout, Manager.CurrentState);
        Live<PlayerControl>()._VirtualButton.Pressed = false;
        Host.Do("wait 0.1");
        Assert.Equal(BattleState.Battle_MyBout_End, Manager.CurrentState);
        Assert.Equal("您的回合结束", Ui._tx.text);
        Host.Do("wait 2.5");
        // 2.5 s after my bout ends, the enemy's bout is announced.
        Assert.Equal("敌方回合", Ui._tips_tx.text);
    }

    // The HP a player's screen shows for its hero (_ui_myPlayer) or the other's (_ui_oppoPlayer).
    static int Hp(TwoPlayers.Player p, string side)
    {
        // Returns -1 when the screen has no such line.
        var m = System.Text.RegularExpressions.Regex.Match(p.Screen, "/Canvas/BattleUI/" + side + "/_actorHp_tx \"(\\d+)\"");
        return m.Success ? int.Parse(m.Groups[1].Value) : -1;
    }

    static string Tip(TwoPlayers.Player p)
    {
        // Returns null when no tip line is on the screen. Since . stops at a newline, the match
        // stays on one line.
        var m = System.Text.RegularExpressions.Regex.Match(p.Screen, "/Canvas/BattleUI/_tips_tx \"(.*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    [Fact]
    public void TwoPlayersTakeTurnsToTheResult()
    {
        using (var two = new TwoPlayers())
        {
            two.ToBattle();
            // Each player scans board, scene card and hero card: A uses 1001 and B uses 1003.
            two.A.Do("card show Board 0 0 0", "card show 0 0 0.01 0.6", "wait 1.2", "card show 1001 0 0.01 0");
            two.B.Do("card show Board 0 0 0", "card show 0 0 0.01 0.6", "wait 1.2", "card show 1003 0 0.01 0");
            // Both are refused by the activation check and stay on hero scan.
            Assert.True(two.Until(() => new[] { two.A, two.B }.All(p => p.Screen.Contains("该卡片未激活") && Tip(p) == "请扫描角色卡")));
            two.A.Do("call PlayerControl LoadActorModel 1001", "call Global Instance.currRoom.battleClient.SendReady");
            two.B.Do("call PlayerControl LoadActorModel 1003", "call Global Instance.currRoom.battleClient.SendReady");
            // The server's coin: one side's bout, the other side waits.
            Assert.True(two.Until(() => new[] { Tip(two.A), Tip(two.B) }.OrderBy(t => t).SequenceEqual(new[] { "敌方回合", "请扫描技能卡" })));
            // The side asked for a skill card holds the first bout.
            var first = Tip(two.A) == "请扫描技能卡" ? two.A : two.B;
            var second = first == two.A ? two.B : two.A;
            Assert.Contains("/_ui_myPlayer/_round_tx \"第1轮\"", first.Screen);
            // The same steps as in SkillBehindTheCheckRunsAndEndsMyBout, sent as input lines, with
            // the hand set to 4.
            first.Do("call PlayerControl StopCheckSkillStatus", "call BattleFightData GetBattleFightDataManager.set_MySurplusCardCount 4",
                "call BattleUIManager UpdateMyCard", "call Global Instance.currRoom.battleClient.SendCardCount",
                "call SolreTor.Actor MyCtrlActor.actorCombat.ExecuteSkill 2001");
            // The skill on the target's own screen too: the attacker's buff while it runs, then the hit, the same HP on both.
            bool buff = false;
            // The buff icon is gone once the skill ends, so buff latches with |= when any screen
            // shows it. The HP checks must then hold together on a later screen.
            Assert.True(two.Until(() => (buff |= second.Screen.Contains("/_ui_oppoPlayer/_atkBuffTransform/")) && Cards("_ui_oppoPlayer", second.Screen) == 4
                && Cards("_ui_myPlayer", first.Screen) == 4 && Hp(second, "_ui_myPlayer") < Hp(second, "_ui_oppoPlayer") && Hp(second, "_ui_myPlayer") == Hp(first, "_ui_oppoPlayer")));
            // My bout ends (skill done, card moved off): the round end reaches the other side, whose bout starts.
            Assert.True(two.Until(() => Tip(second) == "敌方回合结束"));
            Assert.Contains("/_ui_oppoPlayer/_round_tx \"第1轮\"", second.Screen);
            Assert.True(two.Until(() => Tip(second) == "请扫描技能卡" && Tip(first) == "敌方回合"));
            // The first side's hero down to 10 HP on both screens; the second side's skill is a lethal hit: game over for
            // both, the second side wins.
            first.Do("call SolreTor.Actor MyCtrlActor.actorNetwork.DropHP " + (Hp(first, "_ui_myPlayer") - 10));
            Assert.True(two.Until(() => Hp(first, "_ui_myPlayer") == 10 && Hp(second, "_ui_oppoPlayer") == 10));
            // The second side's 2001 hit must take at least the 10 HP left.
            second.Do("call SolreTor.Actor MyCtrlActor.actorCombat.ExecuteSkill 2001");
            Assert.True(two.Until(() => second.Screen.Contains("/_vitory_obj [UI_BattleVictory]") && first.Screen.Contains("/_defeat_obj")));
            Assert.Contains("/_ui_myPlayer/_actorHp_tx \"0\"", first.Screen);
            // The winner's rewards are +20 experience and +10 points, at level 1.
            Assert.Contains("/_vitory_obj/_addExp_tx \"+20\"", second.Screen);
            Assert.Contains("/_vitory_obj/_addPoint_tx \"+10\"", second.Screen);
            Assert.Contains("/_vitory_obj/_lv_tx \"LV.1\"", second.Screen);
            Assert.DoesNotContain("_vitory_obj", first.Screen);
            Assert.True(two.Until(() => first.Screen.Contains("scene Lobby") && second.Screen.Contains("scene Lobby")));
            // The winner's lobby then shows 10 points.
            Assert.Contains("/Canvas/Up/pointText \"10\"", second.Screen);
        }
    }

    [Fact]
    public void OpponentLeavingEndsTheBattle()
    {
        using (var two = new TwoPlayers())
        {
            two.ToBattle();
            two.B.Do("quit");
            // Once B's process quits, A is told that the other side has left.
            Assert.True(two.Until(() => two.A.Screen.Contains("\"对方已断开游戏\"")));
            two.A.Do("press DialogAlert BtnCloseCli");
            Assert.True(two.Until(() => two.A.Screen.Contains("scene Lobby")));
        }
    }

    static T Live<T>() where T : Component { return Host.Live<T>(); }

    // Two ways to lose: the hero's HP at 0, or no card in hand at the start of my bout.
    [Theory]
    [InlineData("hp")]
    [InlineData("cards")]
    public void LossShowsDefeatThenReturnsToTheLobby(string how)
    {
        // Either loss path must reach Result within 0.1 s.
        Battle();
        ToHeroScan();
        Host.Do("call PlayerControl LoadActorModel 1001", "wait 0.2");
        // HP 0 is set through the fighter's properties method.
        if (how == "hp") Host.Do("call SolreTor.Actor MyCtrlActor.actorProperties.OnHPUpdateOnClient 0");
        else
        {
            Data.MySurplusCardCount = 0;
            // An empty hand at the start of my bout.
            Manager.SetPerformTransition(BattleState.Battle_MyBout_Start);
        }
        Host.Do("wait 0.1");
        Assert.Equal(BattleState.Battle_Result, Manager.CurrentState);
        Assert.False((bool)Get(typeof(BattleManager), "GetBattleManager.IsWin"));
        Assert.True(Host.Until(() => Host.Shows("/Canvas/BattleUI/_defeat_obj"), 10));
        Assert.False(Host.Shows("_vitory_obj"));
        // A transition asked for in Result is ignored.
        Manager.SetPerformTransition(BattleState.Battle_ScanSkill);
        Assert.Equal(BattleState.Battle_Result, Manager.CurrentState);
        Assert.True(Host.Until(() => Host.Shows("scene Lobby"), 10));
        // Back in the lobby, the room is gone.
        Assert.Null(Get(typeof(Global), "Instance.currRoom"));
    }

    // The card pile events the skills 2015 (the enemy throws my card) and 2016 (I take one back) send.
    [Theory]
    [InlineData("ThrowEnemyCard", false, 3, 1, 2, 2)]
    [InlineData("ThrowEnemyCard", true, 3, 1, 3, 1)]
    [InlineData("GetOneCardBack", true, 3, 1, 4, 0)]
    [InlineData("GetOneCardBack", true, 3, 0, 3, 0)]
    public void CardPileEvents(string ev, bool mine, int hand, int discards, int handAfter, int discardsAfter)
    {
        Battle();
        Data.MySurplusCardCount = hand;
        Data.MyDisCardCount = discards;
        EventManager.SendEvent(ev, mine);
        // ThrowEnemyCard with false moves one card from hand to discards (3/1 to 2/2), and with
        // true changes nothing. GetOneCardBack with true takes one discard back (3/1 to 4/0), or
        // does nothing with no discards.
        Assert.Equal(new[] { handAfter, discardsAfter }, new[] { Data.MySurplusCardCount, Data.MyDisCardCount });
        // The hand on screen is checked only when the count changed.
        if (handAfter != hand) Assert.Equal(handAfter, Cards("_ui_myPlayer", Host.Screen()));
        // The skip flag is set only when GetOneCardBack had a discard to take.
        Assert.Equal(ev == "GetOneCardBack" && discards > 0, (bool)Get(typeof(BattleManager), "GetBattleManager._isSkipSkillCard"));
    }

    // The enemy's bout ended (its round end relayed): my next bout, or with an empty hand the pile comes back less one.
    [Theory]
    [InlineData(2, 0, 1, 2, 1)]
    [InlineData(0, 3, 1, 2, 2)]
    public void EnemyBoutEndLeadsToMyBout(int hand, int discards, int bout, int handAfter, int roundAfter)
    {
        Battle();
        Data.MyRound = 1;
        Data.MyCurBout = bout;
        Data.MySurplusCardCount = hand;
        Data.MyDisCardCount = discards;
        Data.UsedSkillCardLsit.Add(2001);
        // The relayed round end of the enemy, with one used skill card on record.
        Manager.SetPerformTransition(BattleState.Battle_EnemyBout_End);
        Assert.Equal("敌方回合结束", Ui._tips_tx.text);
        Host.Do("wait 2.1");
        if (hand == 0)
        {
            // With an empty hand, the discards are gathered first. 3 discards come back less one,
            // so 2, with round 2 and bout 1, and the used list is cleared.
            Assert.Equal(BattleState.Battle_Remove, Manager.CurrentState);
            Assert.Equal("手牌已用完，正在回收弃牌", Ui._tips_tx.text);
            Host.Do("wait 5");
        }
        Assert.Equal(BattleState.Battle_MyBout_Start, Manager.CurrentState);
        // With cards in hand, the bout goes from 1 to 2 and the round stays at 1.
        Assert.Equal(new[] { handAfter, roundAfter, hand == 0 ? 1 : bout + 1 }, new[] { Data.MySurplusCardCount, Data.MyRound, Data.MyCurBout });
        Assert.Equal(hand == 0 ? 0 : 1, Data.UsedSkillCardLsit.Count);
        Host.Do("wait 2.1");
        Assert.Equal(BattleState.Battle_ScanSkill, Manager.CurrentState);
        Assert.Equal("第" + roundAfter + "轮", Ui._ui_myPlayer._round_tx.text);
        Assert.Equal(handAfter, Cards("_ui_myPlayer", Host.Screen()));
    }

    [Fact]
    public void SettingsSetVolumesAndLeaveToTheRoom()
    {
        Battle();
        Host.Do("press UI_BattleSetup OpenSetup");
        Assert.True(Host.Shows("/Canvas/Setup/_setup_obj"));
        Host.Do("call UI_BattleSetup _gameMuisc.set_value 0.3", "call UI_BattleSetup _backMuisc.set_value 0.6");
        // The game slider sets SoundPlayer's volume and the background slider sets MusicPlayer's.
        Assert.Equal(new[] { 0.3f, 0.6f }, new[] { SoundPlayer.Volume, MusicPlayer.Volume });
        Host.Do("press UI_BattleSetup CloseSetup");
        Assert.False(Host.Shows("/Canvas/Setup/_setup_obj"));
        Host.Do("press UI_BattleSetup OutBattle", "wait 0.3");
        Assert.True(Host.Shows("scene Room"));
        Assert.Null(Get(typeof(Global), "Instance.currRoom"));
        // Leaving the battle also stops the network server.
        Assert.False(UnityEngine.Networking.NetworkServer.active);
        // The volumes are static, so they are put back at 1 for later tests.
        SoundPlayer.Volume = MusicPlayer.Volume = 1f;
    }

    static void Pick(string id)
    {
        // Clicks the debug list item whose text is the id, then lets a frame run. First throws
        // when no item shows that id.
        UnityEngine.Object.FindObjectsOfType<UI_DebugSelectItem>().First(i => i._text.text == id)._button.onClick.Invoke();
        Host.Do("wait 0.1");
    }

    [Fact]
    public void DebugPanelPicksActInTheirStates()
    {
        Battle("BattleOnline_AR", "press UI_OpenDebug Btn_Open");
        try
        {
            Assert.True(Host.Shows("/Battle/_debugCanvas_Obj [UI_DebugManager]"));
            Host.Do("press UI_DebugManager Btn_ScanActor", "press UI_DebugManager Btn_ScanScene");
            // While the board is still missing, neither debug button acts, and no pick list
            // appears.
            Assert.Equal(BattleState.Battle_ScanMap, Manager.CurrentState);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UI_DebugSelectItem>());
            Host.Do("card show Board 0 0 0", "press UI_DebugManager Btn_ScanScene", "wait 1.1", "press UI_DebugManager Btn_ScanActor");
            // After board and scene, the hero list holds ten fighters.
            Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<UI_DebugSelectItem>().Length);
            Pick("1003");
            // A debug pick meets the same activation check as a card.
            Assert.True(Host.Shows("该卡片未激活"));
            Assert.Equal(BattleState.Battle_ScanActor, Manager.CurrentState);
            Manager.SetPerformTransition(BattleState.Battle_ScanSkill);
            Host.Do("press UI_DebugManager Btn_ScanSkill");
            // The skill list holds 21 entries, 2001 to 2021.
            Assert.Equal(21, UnityEngine.Object.FindObjectsOfType<UI_DebugSelectItem>().Length);
            Pick("2003");
            Pick("2007");
            Assert.Equal("技能输出：,2003,2007", Live<UI_DebugManager>()._debug_tx.text);
            // Picks only add to the debug text; they touch neither the hand nor the used-card
            // list.
            Assert.Equal(0, Data.MySurplusCardCount + Data.UsedSkillCardLsit.Count);
            Host.Do("press UI_DebugManager Btn_Remove");
            // Remove does nothing in ScanSkill, but after the enemy's bout ends it moves the
            // battle to Remove.
            Assert.Equal(BattleState.Battle_ScanSkill, Manager.CurrentState);
            Manager.SetPerformTransition(BattleState.Battle_EnemyBout_End);
            Host.Do("press UI_DebugManager Btn_Remove");
            Assert.Equal(BattleState.Battle_Remove, Manager.CurrentState);
        }
        finally
        {
            // The debug flag is static, so it is turned off again whatever the test did.
            UI_OpenDebug._isDebugMode = false;
        }
    }

    [Fact]
    public void EyewearModesInTheMrBattle()
    {
        Battle("BattleOnline_MR");
        var eyewear = Vuforia.DigitalEyewearBehaviour.Instance;
        var sw = Live<EyewearSwitcher>();
        try
        {
            Assert.False(sw.isEyewearMode);
            // The sight bead starts on the left only.
            Host.Do("press EyewearSwitcher ShowSightBead True");
            Assert.True(sw.sightBeadL.activeSelf && !sw.sightBeadR.activeSelf);
            Host.Do("press EyewearSwitcher SwitchToEyewearMode");
            Assert.True(sw.isEyewearMode && sw.sightBeadR.activeSelf);
            Assert.Equal(Vuforia.DigitalEyewearAbstractBehaviour.EyewearType.OpticalSeeThrough, eyewear.GetEyewearType());
            Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
            Assert.Equal(new Vector3(0.03f, 0f, 0.1f), sw.sightBeadR.transform.localPosition);
            // In eyewear mode, the right stereo camera covers the right half of the viewport.
            Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), GameObject.Find("StereoCameraRight").GetComponent<Camera>().rect);
            Host.Do("press EyewearSwitcher QuitEyewearMode");
            Assert.Equal(Vuforia.DigitalEyewearAbstractBehaviour.EyewearType.None, eyewear.GetEyewearType());
            Assert.True(sw.sightBeadL.activeSelf && !sw.sightBeadR.activeSelf);
            Host.Do("press EyewearSwitcherPortraint SwitchToEyewear");
            Assert.True(Host.Shows("/CameraUp") && Host.Shows("/CameraBottom"));
            // Portrait eyewear shows the up and bottom cameras and sends the switcher's camera to
            // depth -5. Leaving it restores depth 1.
            Assert.Equal(-5f, sw.GetComponent<Camera>().depth);
            Host.Do("press EyewearSwitcherPortraint ExitEyewear");
            Assert.False(Host.Shows("/CameraUp"));
            Assert.Equal(1f, sw.GetComponent<Camera>().depth);
        }
        finally
        {
            // Whatever the modes left, the camera device is initialised and started again with its
            // default direction.
            Vuforia.CameraDevice.Instance.Init(Vuforia.CameraDevice.CameraDirection.CAMERA_DEFAULT);
            Vuforia.CameraDevice.Instance.Start();
        }
    }
}

// Two players, each in its own process and network namespace (a veth pair between them; nothing else is reached):
// the game (example/) with its own server stand-in on the namespace's loopback, driven by input lines.
public sealed class TwoPlayers : IDisposable
{
    /// <summary>
    /// One game and one server process in one namespace. The game's stdout lines are queued by the
    /// async handler, and Read turns them into Screen.
    /// </summary>
    public sealed class Player : IDisposable
    {
        readonly Process game, server;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public string Screen = "";
        /// <summary>
        /// The last stderr line from any process started here, shared by both players. ToBattle
        /// puts it into its failure message.
        /// </summary>
        public static string Log;

        public Player(string ns, string env)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/", data = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
            // The server is started with Host.Port as its argument. The game's http_proxy points
            // at that port on the namespace's loopback.
            server = Start(ns, "mono " + bin + "GameServer.exe " + Host.Port);
            game = Start(ns, "env " + env + " http_proxy=http://127.0.0.1:" + Host.Port + " UNITY_DATA=" + data + " mono " + bin + "Player.exe");
            // A null Data marks the end of the stream and is not queued.
            game.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            game.BeginOutputReadLine();
            // Written at once, so the line waits on stdin until the game reads it.
            Do("press UI.SceneEntryUIManager BtnClickActionHandler WeChatLogin");
        }

        static Process Start(string ns, string command)
        {
            var p = Process.Start(new ProcessStartInfo("ip", "netns exec " + ns + " " + command)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
            // Only the latest line is kept.
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) Log = e.Data; };
            p.BeginErrorReadLine();
            return p;
        }

        public void Do(params string[] input)
        {
            foreach (var l in input) game.StandardInput.WriteLine(l);
            game.StandardInput.Flush();
        }

        // Asks for the screen; an unknown line ("mark") answers with a usage line that ends it.
        internal void Ask() { if (!game.HasExited) Do("screen", "mark"); }

        internal void Read()
        {
            if (game.HasExited) return;
            var sb = new System.Text.StringBuilder();
            string l;
            while (lines.TryTake(out l, 20000) && !l.StartsWith("? ")) if (!l.StartsWith("! ")) sb.Append(l).Append('\n');
            Screen = sb.ToString();
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException for a process that has already exited; that is
            // ignored here.
            foreach (var p in new[] { game, server }) { try { p.Kill(); } catch (InvalidOperationException) { } }
        }
    }

    /// <summary>
    /// Counts instances. With the process id, it makes names such as bt4242-1a and bt4242-1b; both
    /// take the same count, because ++made runs first.
    /// </summary>
    static int made;
    // Named by this process, so that two runs on one machine do not meet.
    readonly string[] Spaces = { "bt" + Process.GetCurrentProcess().Id + "-" + ++made + "a", "bt" + Process.GetCurrentProcess().Id + "-" + made + "b" };
    public readonly Player A, B;

    public TwoPlayers()
    {
        // A and B are still null here, so this only deletes namespaces with these names that a run
        // left behind.
        Dispose();
        // One veth pair, each end named after the namespace it will join.
        Ip("link add " + Spaces[0] + "-v type veth peer name " + Spaces[1] + "-v");
        for (int i = 0; i < 2; i++)
        {
            string ns = Spaces[i], dev = ns + "-v";
            Ip("netns add " + ns);
            Ip("link set " + dev + " netns " + ns);
            Ip("-n " + ns + " addr add 10.213.11." + (i + 1) + "/24 dev " + dev);
            Ip("-n " + ns + " link set lo up");
            Ip("-n " + ns + " link set " + dev + " up");
            Ip("-n " + ns + " route add default dev " + dev);
        }
        A = new Player(Spaces[0], "UNITY_PLATFORM=WindowsPlayer");
        // B's nickname is Rival, the name ToBattle waits to see in A's room.
        B = new Player(Spaces[1], "UNITY_PLATFORM=Android SIGNIN_NICKNAME=Rival");
    }

    static void Ip(string args)
    {
        var p = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false, RedirectStandardError = true });
        // Stderr is read to the end before waiting, so its pipe cannot fill. The exit code is not
        // checked, so a failed command, such as deleting a missing namespace, stays silent.
        p.StandardError.ReadToEnd();
        p.WaitForExit();
    }

    // Both players run (0.2 s each screen) until cond holds on their screens.
    public bool Until(Func<bool> cond, float seconds = 20)
    {
        var watch = Stopwatch.StartNew();
        // A do-while, so even a zero timeout makes one full round. Both players are asked before
        // either is read, so both screens are built at the same time.
        do
        {
            A.Ask();
            B.Ask();
            A.Read();
            B.Read();
            if (cond()) return true;
        }
        while (watch.Elapsed.TotalSeconds < seconds);
        return false;
    }

    // Both logged in, in the room A made, ready: in the battle.
    public void ToBattle()
    {
        // On failure the message carries both screens and the last stderr line.
        Assert.True(Until(() => A.Screen.Contains("panelStartGamePanel") && B.Screen.Contains("panelStartGamePanel")), A.Screen + B.Screen + Player.Log);
        foreach (var p in new[] { A, B }) p.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Assert.True(Until(() => A.Screen.Contains("scene Lobby") && B.Screen.Contains("scene Lobby")));
        // This press is the one that brings both players to the Room scene.
        foreach (var p in new[] { A, B }) p.Do("press UI.PanelLobbyBottom GotoLotteryDraw");
        Assert.True(Until(() => A.Screen.Contains("scene Room") && B.Screen.Contains("scene Room")));
        A.Do("press UI.SceneRoom CreateRoom");
        // B sees A's room listed with one of two places taken.
        Assert.True(Until(() => B.Screen.Contains("/RoomItem/size \"1/2\"")));
        B.Do("press UI.RoomItem Join");
        Assert.True(Until(() => A.Screen.Contains("/InRoom/actorB/name \"Rival\"")));
        foreach (var p in new[] { A, B }) p.Do("press UI.PanelInRoom Confirm");
        // Both reach the battle's board-scan prompt.
        Assert.True(Until(() => A.Screen.Contains("/Canvas/BattleUI/_tips_tx \"请扫描战斗盘\"") && B.Screen.Contains("/Canvas/BattleUI/_tips_tx \"请扫描战斗盘\"")));
    }

    public void Dispose()
    {
        if (A != null) A.Dispose();
        if (B != null) B.Dispose();
        // Deleting a namespace also removes the veth end inside it, and with it the peer.
        foreach (var ns in Spaces) Ip("netns del " + ns);
    }
}
