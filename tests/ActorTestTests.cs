// Tests of the ActorTest scene: a host, fighters from their prefabs, skills 2001-2021 run to their finish, and the rules
// of buffs, heals, hits and HP/buff exchanges the battle core rests on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Room;
using SolreTor;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it. Dispose removes the event
/// listeners this instance added and leaves the network session, so no test's scene or handlers
/// reach the next one.
/// </summary>
public class ActorTestTests : IDisposable
{
    /// <summary>
    /// Used by Get, Call and the lookup of ResManager's static instance field, so private, static
    /// and inherited members can all be reached.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Every listener Listen registered, with its event name. Removal needs the same delegate
    /// instance that was added, so the instance is kept here for Dispose.
    /// </summary>
    readonly List<KeyValuePair<string, Delegate>> listeners = new List<KeyValuePair<string, Delegate>>();

    /// <summary>
    /// Reads a field by name, starting at the runtime type and climbing base types. With
    /// DeclaredOnly each type is asked only for its own fields, which is how a private field of a
    /// base class is found. An ArgumentException carrying the name is thrown when no type in the
    /// chain declares it.
    /// </summary>
    static object Get(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
        }
        throw new ArgumentException(name);
    }

    /// <summary>
    /// A Type argument means a static call, so Invoke gets a null target. Overloads are told apart
    /// only by argument count, and the first match in GetMethods order is taken. First throws when
    /// nothing matches.
    /// </summary>
    static object Call(object o, string name, params object[] args)
    {
        var t = o as Type ?? o.GetType();
        return t.GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o is Type ? null : o, args);
    }

    // A panel text: side "local"/"remote", row HP, Atk, Def, Rec (Text2 the row's buffs).
    static string Shown(string side, string row, string text = "Text")
    {
        // For example, ("local", "Atk", "Text2") reads ActorTest/localPlayer/SliderAtk/Text2.
        return GameObject.Find("ActorTest/" + side + "Player/Slider" + row + "/" + text).GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>
    /// HP goes through the method on the fighter's actorProperties object, not a field write. The
    /// tests then read the result from the panel.
    /// </summary>
    static void SetHP(Actor a, int hp) { Call(Get(a, "actorProperties"), "OnHPUpdateOnClient", hp); }

    static void AddBuff(Actor a, Buff b) { Call(a, "AddBuff", b); }

    /// <summary>
    /// Adds up every value of every buff on the fighter, and a buff whose values field is null
    /// counts as 0. Two buffs holding {10} and null give 10.
    /// </summary>
    static int BuffValues(Actor a)
    {
        return ((List<Buff>)Get(a, "buffs")).Sum(b => ((Buff.Value[])Get(b, "values") ?? new Buff.Value[0]).Sum(v => v.value));
    }

    /// <summary>
    /// Set by the OnSkillFinish listener that Boot adds. Cast and the tests clear it before each
    /// wait.
    /// </summary>
    bool finished;

    // Listens only after Boot, where the last test's scene goes down (the battle's clears all skill-finish listeners).
    void Boot()
    {
        Host.Boot("ActorTest");
        Listen(EventNames.OnSkillFinish, p => finished = true);
    }

    // The host made; a joiner's fighter as the host holds it (no authority here, its properties synced on team 1); then
    // the host's own fighter by a right click.
    MyActor[] Fight(string mine = "1001", string enemy = "1003")
    {
        Boot();
        Host.Do("set BUNetManager port 0", "mouse 100 695");
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Actor/" + enemy));
        // A bare NetworkConnection lets the server add the enemy as a player object without a
        // second process.
        NetworkServer.AddPlayerForConnection(new NetworkConnection(), go, 0);
        Host.Do("wait 0.1");
        var they = go.GetComponent<MyActor>();
        // The enemy's properties are set to team 1 and put first in its synced list, so that entry
        // carries the team the panel reads.
        var p = (ActorProperties.Properties)Get(Get(they, "actorProperties"), "properties");
        p.team = 1;
        Call(Get(they.GetComponent<MyActorNetwork>(), "propertiesList"), "Insert", 0, p);
        Host.Do("set ActorTest actorId " + mine, "mouse 1 1 1", "wait 0.1");
        // Index 0 is the host's own fighter and index 1 the enemy.
        return new[] { (MyActor)Actor.MyCtrlActor, they };
    }

    void Listen(string eventName, Action<object[]> a)
    {
        Delegate d = p => a(p);
        listeners.Add(new KeyValuePair<string, Delegate>(eventName, d));
        EventManager.AddEventListener(eventName, d);
    }

    // Casts and waits for the skill's finish and the round end a second after it.
    void Cast(string skillId)
    {
        // Cleared first so that an earlier skill's finish cannot satisfy this wait.
        finished = false;
        Host.Do("set ActorTest skillId " + skillId, "press ActorTest Attack");
        Assert.True(Host.Until(() => finished, 20), skillId + " did not finish");
        Host.Do("wait 1.2");
    }

    public void Dispose()
    {
        foreach (var l in listeners) EventManager.RemoveEventListener(l.Key, l.Value);
        // Pressed only while still connected, since some tests have already exited.
        if (BUNetManager.Instance.IsConnected) Host.Do("press ActorTest Exit");
    }

    [Fact]
    public void HostAndJoinerFightOnLoopbackThenExit()
    {
        Boot();
        // Binding to port 0 on loopback makes the OS pick a free port. It is read and released,
        // then handed to both host and joiner.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Host.Do("set BUNetManager port " + port, "mouse 100 695", "mouse 1 1 1", "wait 0.2");
        // The host's fighter shows its 520 HP before any joiner arrives.
        Assert.Equal("520", Shown("local", "HP"));
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        var info = new ProcessStartInfo("mono", "Example.exe ActorTest")
        {
            WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true,
            RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // The joiner gets its own temporary data directory, so its saved state is kept apart from
        // the host's.
        info.EnvironmentVariables["UNITY_DATA"] = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        var log = new System.Text.StringBuilder();
        using (var joiner = Process.Start(info))
        {
            // The handlers run on other threads, so the log is locked. Stdout is read and dropped
            // so its pipe never fills.
            joiner.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            joiner.OutputDataReceived += (s, e) => { };
            joiner.BeginErrorReadLine();
            joiner.BeginOutputReadLine();
            joiner.StandardInput.WriteLine("set BUNetManager port " + port);
            // The joiner clicks at 100 635, where the host clicked at 100 695.
            joiner.StandardInput.WriteLine("mouse 100 635");
            joiner.StandardInput.WriteLine("wait 1");
            joiner.StandardInput.WriteLine("set ActorTest actorId 1003");
            joiner.StandardInput.WriteLine("mouse 1 1 1");
            joiner.StandardInput.Flush();
            Assert.True(Host.Until(() => Shown("remote", "HP") == "480", 30), "the joiner's fighter is not shown");
            Assert.Equal(new[] { 0, 1 }, UnityEngine.Object.FindObjectsOfType<MyActor>().Select(a => a.Team).OrderBy(t => t));

            Cast("2002");
            Assert.Equal("90", Shown("local", "Atk"));
            Assert.Equal("2002 ", Shown("local", "Atk", "Text2"));
            // The joiner's 1003 fighter loses 90 Atk less 20 Def each hit, so 480 - 70 = 410.
            Assert.Equal("410", Shown("remote", "HP"));

            Host.Do("press ActorTest Exit", "wait 0.2");
            Assert.False(BUNetManager.Instance.IsConnected);
            Assert.Equal(0, GameObject.Find("ActorHolder").transform.childCount);
            joiner.StandardInput.WriteLine("wait 1");
            joiner.StandardInput.WriteLine("quit");
            joiner.StandardInput.Close();
            // The timed wait bounds the test. The untimed WaitForExit then returns only after the
            // async stderr handlers have drained, so the log is complete.
            Assert.True(joiner.WaitForExit(20000));
            joiner.WaitForExit();
            // The joiner's error output must carry the message it writes once the host has gone.
            lock (log) Assert.Contains("已端开连接", log.ToString());
        }
    }

    // One skill of each family: simple attack (2001), combo (2004), chant-flash-attack-back (2005).
    [Theory]
    [InlineData("2001")] [InlineData("2004")] [InlineData("2005")]
    public void EverySkillReachesItsFinish(string skillId)
    {
        // Ten fighters. For skill 2001+i the test pits ids[i % 10] against ids[(i + 3) % 10]. For
        // example, 2004 gives i = 3, so 1006 fights 1010; 2005 gives 1007 against 1014.
        string[] ids = { "1001", "1003", "1005", "1006", "1007", "1008", "1010", "1014", "1016", "1018" };
        int i = int.Parse(skillId) - 2001;
        var me = Fight(ids[i % 10], ids[(i + 3) % 10])[0];
        var spot = me.transform.position;
        Cast(skillId);
        // After the finish no skill is current, and even the flash-and-back skill leaves the
        // caster where it started.
        Assert.Null(Get(Get(me, "actorCombat"), "currSkill"));
        Assert.Equal(spot, me.transform.position);
    }

    [Fact]
    public void UnknownFighterAndSkillIdsDoNothing()
    {
        Fight();
        Host.Do("set ActorTest actorId 9999", "mouse 1 1 1", "set ActorTest skillId 2099", "press ActorTest Attack", "wait 2");
        // Both fighters are still the only children, and the unknown skill raised no finish.
        Assert.Equal(2, GameObject.Find("ActorHolder").transform.childCount);
        Assert.False(finished);
    }

    // The fighters' table as tables are ordinarily written, whole numbers (HP 520, not 520.0): the fighter takes its row.
    [Fact]
    public void WholeNumbersInTheTableAreRead()
    {
        var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!Directory.Exists(Path.Combine(root.FullName, "Resources"))) root = root.Parent;
        string from = Path.Combine(root.FullName, "Resources"), to = Path.Combine(Path.GetTempPath(), "game-res-" + Guid.NewGuid().ToString("N"));
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // Each file keeps its path relative to Resources inside the fresh temporary copy.
            Directory.CreateDirectory(Path.GetDirectoryName(to + f.Substring(from.Length)));
            File.Copy(f, to + f.Substring(from.Length));
        }
        // Every ".0" is stripped from the copied fighters' table, so 520.0 reads 520.
        File.WriteAllText(Path.Combine(to, "Configs/ActorCards.json"), File.ReadAllText(Path.Combine(from, "Configs/ActorCards.json")).Replace(".0", ""));
        var tables = typeof(Res.ResManager).GetField("instance", Any);
        Environment.SetEnvironmentVariable("UNITY_RESOURCES", to);
        // Dropping ResManager's static instance makes the next use build it again, this time from
        // UNITY_RESOURCES.
        tables.SetValue(null, null);
        try
        {
            Fight();
            // Fighter 1001's row: HP 520, Atk 80, Def 30, Rec 10.
            Assert.Equal(new[] { "520", "80", "30", "10" }, new[] { "HP", "Atk", "Def", "Rec" }.Select(r => Shown("local", r)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
            // Cleared again after the variable is removed, so later tests reload the default
            // resources.
            tables.SetValue(null, null);
            Directory.Delete(to, true);
        }
    }

    // One skill (2001), forever (2002), my round end (2004), enemy round end (2007): the buff shows on its row and in the stat.
    [Theory]
    [InlineData("2001", "Atk", false, false)]
    [InlineData("2002", "Atk", true, true)]
    [InlineData("2004", "Atk", false, false)]
    [InlineData("2007", "Def", true, false)]
    public void BuffsLiveTheirWayAndCountInTheStats(string skillId, string row, bool afterMyRoundEnd, bool afterEnemyRoundEnd)
    {
        var me = Fight()[0];
        // The base values of fighter 1001, Atk 80 and Def 30.
        string stat = row == "Atk" ? "80" : "30";
        Host.Do("set ActorTest skillId " + skillId, "press ActorTest Attack");
        Assert.True(Host.Until(() => Shown("local", row, "Text2") == skillId + " ", 10));
        // While the buff shows, the stat is base plus every buff value. 2002 shows Atk 90, which
        // is 80 + 10.
        Assert.Equal((int.Parse(stat) + BuffValues(me)).ToString(), Shown("local", row));
        Assert.True(Host.Until(() => finished, 20));
        Host.Do("wait 1.2");
        // Cast's 1.2 s wait has passed here, so my round end has already been handled.
        Assert.Equal(afterMyRoundEnd, Shown("local", row, "Text2") == skillId + " ");
        // A round end for team 1, the enemy's side, which ends the buffs that last until then.
        EventManager.SendEvent(EventNames.OnRoundEnd, 1);
        Host.Do("wait 0.1");
        Assert.Equal(afterEnemyRoundEnd, Shown("local", row, "Text2") == skillId + " ");
        // Once the buff is gone, the stat is back at its base.
        if (!afterEnemyRoundEnd) Assert.Equal(stat, Shown("local", row));
    }

    // Buff_2018 heals at each round end while it lives: it ends with its fighter, and no later round end reaches it.
    [Fact]
    public void ForeverBuffsEndWithTheirFighter()
    {
        Fight();
        Cast("2018");
        Host.Do("press ActorTest Exit", "wait 0.1");
        Assert.Equal("", Shown("local", "Rec", "Text2"));
        // A fresh fight at 300 HP. If the old fighter's heal still listened, this round end would
        // raise the HP.
        SetHP(Fight()[0], 300);
        EventManager.SendEvent(EventNames.OnRoundEnd, 0);
        Host.Do("wait 0.1");
        Assert.Equal("300", Shown("local", "HP"));
    }

    [Theory]
    [InlineData("2017", false)] [InlineData("2017", true)]
    public void HealsAtMyRoundEndUnlessEntangled(string skillId, bool entangled)
    {
        var me = Fight()[0];
        SetHP(me, 300);
        if (entangled) AddBuff(me, new DeBuff_2020());
        Host.Do("set ActorTest skillId " + skillId, "press ActorTest Attack");
        Assert.True(Host.Until(() => Shown("local", "Rec", "Text2") == skillId + " ", 10));
        // Rec's base is 10, so the heal is what the buff adds. A shown 25 means a heal of 15 and
        // an expected HP of 315.
        int heal = int.Parse(Shown("local", "Rec")) - 10;
        Assert.InRange(heal, 10, 29);
        Assert.True(Host.Until(() => finished, 20));
        Host.Do("wait 1.2");
        // Entangled by DeBuff_2020, the round end heals nothing.
        Assert.Equal((entangled ? 300 : 300 + heal).ToString(), Shown("local", "HP"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HitsTakeAtkLessDefAndKillAtZero(bool invincible)
    {
        var f = Fight();
        SetHP(f[1], 50);
        if (invincible) AddBuff(f[1], new Buff_2008());
        // Buff_2008 lifts the enemy's Def from 20 to 1000.
        Assert.Equal(invincible ? "1000" : "20", Shown("remote", "Def"));
        Cast("2002");
        // 2002 gives Atk 90. Against Def 20 that is 70, more than the 50 HP, so HP ends at 0.
        // Against 1000 it takes nothing.
        Assert.Equal(invincible ? "50" : "0", Shown("remote", "HP"));
        Assert.Equal(!invincible, f[1].HasDie);
        // A caster at 0 HP pressing Attack again with the same skill raises no finish.
        SetHP(f[0], 0);
        finished = false;
        Host.Do("press ActorTest Attack", "wait 2");
        Assert.False(finished);
    }

    // 2009 takes the target's HP, 2010 sets it to the caster's, 2011 swaps them, each only when the target's is higher;
    // the attack after the chant then takes 80 - 20.
    [Theory]
    [InlineData("2009", 200, 480, 420)]
    [InlineData("2010", 200, 200, 140)]
    [InlineData("2011", 200, 480, 140)]
    [InlineData("2011", 500, 500, 420)]
    public void HpIsTakenSetOrSwapped(string skillId, int myHp, int myHpAfter, int enemyHpAfter)
    {
        var f = Fight();
        SetHP(f[0], myHp);
        // For example, 2011 with my 200 against 480 swaps to 480 and 200, then the hit of 60
        // leaves 140. With my 500 nothing swaps, and 480 - 60 = 420.
        Cast(skillId);
        Assert.Equal(myHpAfter.ToString(), Shown("local", "HP"));
        Assert.Equal(enemyHpAfter.ToString(), Shown("remote", "HP"));
    }

    // I hold one Buff_2002 (+10), the enemy two: 2012 copies theirs to me, 2013 gives mine to them, 2014 swaps.
    [Theory]
    [InlineData("2012", "100", "110")]
    [InlineData("2013", "90", "100")]
    [InlineData("2014", "100", "100")]
    public void AtkBuffsAreCopiedGivenOrSwapped(string skillId, string myAtk, string enemyAtk)
    {
        var f = Fight();
        AddBuff(f[0], new Buff_2002(10));
        AddBuff(f[1], new Buff_2002(10));
        AddBuff(f[1], new Buff_2002(10));
        // The rows fit base Atk 80 for me and 90 for the enemy. 2012 leaves me 80 + 20 = 100 and
        // them 110. 2013 leaves them 90 + 10 = 100. 2014 swaps to 100 and 100.
        Cast(skillId);
        Assert.Equal(myAtk, Shown("local", "Atk"));
        Assert.Equal(enemyAtk, Shown("remote", "Atk"));
    }

    [Theory]
    [InlineData("2015", "ThrowEnemyCard")]
    [InlineData("2016", "GetOneCardBack")]
    public void CardSkillsSendTheirEvent(string skillId, string eventName)
    {
        Fight();
        var got = new List<object>();
        Listen(eventName, p => got.Add(p[0]));
        Cast(skillId);
        // Exactly one event, with true as its first argument.
        Assert.Equal(new object[] { true }, got);
    }

    // The combo hits twice, once when entangled; with a hand-held weapon (effect 1 on the body) the hit comes from the body.
    [Theory]
    [InlineData(false, false, 360)]
    [InlineData(false, true, 420)]
    [InlineData(true, false, 360)]
    public void ComboHitsTwiceOnceWhenEntangled(bool handWeapon, bool entangled, int enemyHpAfter)
    {
        var me = Fight()[0];
        if (entangled) AddBuff(me, new DeBuff_2020());
        if (handWeapon)
        {
            // Skill config 0's first effect takes the loaded blade prefab, and its second takes
            // the fighter's own blade child.
            var effects = ((ActorCombat)Get(me, "actorCombat")).skillConfigs[0].effects;
            effects[0].particle = Resources.Load<GameObject>("Effects/blade");
            effects[1].particle = me.transform.Find("blade").gameObject;
        }
        Cast("2004");
        // Each hit takes 60 from the enemy's 480: two hits leave 360 and one leaves 420.
        Assert.Equal(enemyHpAfter.ToString(), Shown("remote", "HP"));
    }
}
