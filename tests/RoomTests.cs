// Tests of the Room scene: LAN rooms between players on separate hosts. Each host is a network namespace made here
// (linked by a bridge in one more namespace of ours) running the game's server stand-in and an example/ process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Runs only where the test can make its own hosts.
public sealed class LanFactAttribute : FactAttribute
{
    /// <summary>
    /// The skip is decided when the attribute is built, before any test body runs.
    /// </summary>
    public LanFactAttribute()
    {
        // Room tests create network namespaces, so they are skipped unless the user is root and
        // `ip` runs.
        if (!Lan.Usable) Skip = "Room tests make network namespaces: they need root and iproute2 (ip)";
    }
}

/// <summary>
/// Builds a small switched network of namespaces with one Player in each, and removes it all on
/// Dispose.
/// </summary>
public sealed class Lan : IDisposable
{
    /// <summary>
    /// Counts the Lan instances made in this process; together with the process id it keeps
    /// namespace names apart between runs and instances.
    /// </summary>
    static int made;
    readonly string name = "r9-" + Process.GetCurrentProcess().Id + "-" + ++made;
    readonly List<string> spaces = new List<string>();
    public readonly List<Player> Players = new List<Player>();

    /// <summary>
    /// `ip -V` exits with 0 only when iproute2 is installed and can be started.
    /// </summary>
    public static bool Usable { get { return Environment.UserName == "root" && Ip("-V") == 0; } }

    /// <summary>
    /// Returns ip's exit code, or -1 when the program cannot be started at all.
    /// </summary>
    public static int Ip(string args)
    {
        try
        {
            // stderr is redirected, so ip's error text does not reach the test output; only the
            // exit code is used.
            var p = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false, RedirectStandardError = true });
            p.WaitForExit();
            return p.ExitCode;
        }
        catch (System.ComponentModel.Win32Exception) { return -1; }
    }

    /// <summary>
    /// Fails the test, quoting the command, when ip exits with anything but 0.
    /// </summary>
    static void Must(string args) { Assert.True(Ip(args) == 0, "ip " + args); }

    // Players on hosts 10.213.9.1, .2, ... of one link; the UDP broadcast is routed onto that link only.
    public Lan(params string[] nicknames)
    {
        try
        {
            // Namespace "s" holds the bridge br0, which plays the switch that every player's cable
            // plugs into.
            string sw = Space("s");
            Must("-n " + sw + " link add br0 type bridge");
            Must("-n " + sw + " link set br0 up");
            for (int i = 0; i < nicknames.Length; i++)
            {
                string ns = Space("p" + i);
                // One veth pair per player: end v0 sits in the player's namespace and end p{i} in
                // the switch namespace, where it is enslaved to br0.
                Must("link add v0 netns " + ns + " type veth peer name p" + i + " netns " + sw);
                Must("-n " + sw + " link set p" + i + " master br0");
                Must("-n " + sw + " link set p" + i + " up");
                // Player i gets address 10.213.9.(i+1)/24, so player 0 is .1 and player 3 is .4.
                Must("-n " + ns + " addr add 10.213.9." + (i + 1) + "/24 dev v0");
                Must("-n " + ns + " link set v0 up");
                Must("-n " + ns + " link set lo up");
                Must("-n " + ns + " route add 255.255.255.255/32 dev v0");
            }
            // Players are started only after every link is up, so each can see all of the others
            // from its first broadcast.
            for (int i = 0; i < nicknames.Length; i++) Players.Add(new Player(name + "-p" + i, nicknames[i]));
        }
        catch { Dispose(); throw; }
    }

    /// <summary>
    /// Each namespace is recorded as soon as it exists, so Dispose removes it even if a later step
    /// fails.
    /// </summary>
    string Space(string suffix)
    {
        string ns = name + "-" + suffix;
        Must("netns add " + ns);
        spaces.Add(ns);
        return ns;
    }

    // Cuts or restores a player's cable at the bridge.
    public void Cable(int player, bool up) { Must("-n " + name + "-s link set p" + player + (up ? " up" : " down")); }

    // Looks at the players given until cond holds on their screens.
    public void Until(Func<bool> cond, string what, params Player[] who)
    {
        // Each round asks every player for a screen before taking any, so the players render in
        // parallel; cond is checked again after each round of screens.
        var watch = Stopwatch.StartNew();
        while (!cond())
        {
            // After 40 seconds the test fails with each watched player's screen and log tail.
            Assert.True(watch.Elapsed.TotalSeconds < 40, what + "\n" + string.Join("\n", who.Select(p => p.Screen + p.Tail)));
            foreach (var p in who) p.Ask();
            foreach (var p in who) p.Take();
        }
    }

    // Logs in (QQ sign-in stand-in) and enters the Room scene through the lobby.
    public void ToRoomList()
    {
        // All players move in lockstep: each step waits until every player shows the next panel
        // before anything else is pressed.
        var all = Players.ToArray();
        foreach (var p in all) p.Send("press UI.SceneEntryUIManager BtnClickActionHandler QQLogin");
        Until(() => all.All(p => p.Shows("/Canvas/Entry/panelStartGamePanel")), "signed in", all);
        foreach (var p in all) p.Send("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Until(() => all.All(p => p.Shows("[PanelLobbyMain]")), "lobby", all);
        foreach (var p in all) p.Send("press UI.PanelLobbyBottom GotoLotteryDraw");
        Until(() => all.All(p => p.Shows("[PanelRoomList]")), "room list", all);
    }

    /// <summary>
    /// Players are stopped first, so their processes end before their namespaces are deleted.
    /// </summary>
    public void Dispose()
    {
        foreach (var p in Players) p.Dispose();
        foreach (var ns in spaces) Ip("netns del " + ns);
    }
}

public sealed class Player : IDisposable
{
    /// <summary>
    /// Each player runs its own server and game process inside its namespace.
    /// </summary>
    readonly Process server, game;
    /// <summary>
    /// A data folder unique to this player, passed to the game as UNITY_DATA and deleted on
    /// Dispose.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "game-room-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// block gathers the lines of the screen now being printed, and log gathers the game's stderr.
    /// </summary>
    readonly StringBuilder block = new StringBuilder(), log = new StringBuilder();
    readonly List<string> screens = new List<string>();
    /// <summary>
    /// Counts the Ask calls so far; Take returns the screen with the same number, screens[asked -
    /// 1].
    /// </summary>
    int asked;

    public Player(string ns, string nickname)
    {
        Directory.CreateDirectory(data);
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // The server listens on Host.Port inside the namespace, the same port the game uses as its
        // proxy.
        server = Start(ns, Path.Combine(dir, "GameServer.exe") + " " + Host.Port, null);
        bool up = false;
        // The server counts as up once a stdout line contains "listening"; stderr is read too, so
        // that pipe is drained.
        Read(server.StandardOutput, l => up |= l.Contains("listening"));
        Read(server.StandardError, l => { });
        var watch = Stopwatch.StartNew();
        while (!up && watch.Elapsed.TotalSeconds < 20) System.Threading.Thread.Sleep(50);
        // Dispose stops the server before the failure is raised, so no process is left behind.
        if (!up) { Dispose(); Assert.Fail("no game server in " + ns); }
        game = Start(ns, Path.Combine(dir, "Example.exe"), new Dictionary<string, string> {
            { "UNITY_DATA", data }, { "UNITY_PLATFORM", "Android" }, { "SIGNIN_OPENID", ns },
            { "SIGNIN_NICKNAME", nickname }, { "SIGNIN_HEADIMGURL", "http://img.example/" + nickname + ".png" },
            { "http_proxy", "http://127.0.0.1:" + Host.Port }, { "LANG", "C.UTF-8" } });
        Read(game.StandardOutput, Line);
        Read(game.StandardError, l => { lock (log) log.AppendLine(l); });
    }

    static Process Start(string ns, string program, Dictionary<string, string> env)
    {
        // The program runs under mono inside the namespace through `ip netns exec`, with all three
        // standard streams redirected.
        var psi = new ProcessStartInfo("ip", "netns exec " + ns + " mono " + program)
        {
            UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8
        };
        if (env != null) foreach (var kv in env) psi.EnvironmentVariables[kv.Key] = kv.Value;
        return Process.Start(psi);
    }

    static void Read(StreamReader from, Action<string> to)
    {
        // One background thread per stream, so a still-running child does not keep the test
        // process alive; the thread ends when the stream closes.
        new System.Threading.Thread(() => { string l; while ((l = from.ReadLine()) != null) to(l); }) { IsBackground = true }.Start();
    }

    // Each look ends with an unknown command, whose one-line answer closes the screen printed before it.
    void Line(string l)
    {
        // Runs on the reader thread while Take reads screens on the test thread, so both take the
        // same lock.
        lock (screens)
        {
            // The line that answers the "?" sent by Ask is not kept; it seals the lines gathered
            // so far as one screen.
            if (l.StartsWith("? press")) { screens.Add(block.ToString()); block.Clear(); }
            else block.AppendLine(l);
        }
    }

    public string Screen { get; private set; } = "";
    public string Log { get { lock (log) return log.ToString(); } }
    /// <summary>
    /// The last 12 log lines, leaving out lines with "Receive", to keep failure messages short.
    /// </summary>
    public string Tail { get { return string.Join("\n", Log.Split('\n').Where(l => !l.Contains("Receive")).Reverse().Take(12).Reverse()); } }
    public bool Shows(string text) { return Screen.Contains(text); }

    public void Send(params string[] lines)
    {
        foreach (var l in lines) game.StandardInput.WriteLine(l);
        game.StandardInput.Flush();
    }

    /// <summary>
    /// "screen" prints the screen and "?" marks its end.
    /// </summary>
    public void Ask() { Send("screen", "?"); asked++; }

    /// <summary>
    /// Polls every 20 ms; fails if the screen has not come within 20 seconds or if the game has
    /// exited.
    /// </summary>
    public void Take()
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            lock (screens) if (screens.Count >= asked) { Screen = screens[asked - 1]; return; }
            Assert.True(watch.Elapsed.TotalSeconds < 20 && !game.HasExited, "no screen from the game\n" + Tail);
            System.Threading.Thread.Sleep(20);
        }
    }

    public void Dispose()
    {
        // The game is stopped before its server.
        foreach (var p in new[] { game, server })
        {
            // InvalidOperationException can come from a process that is no longer there to query.
            try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (InvalidOperationException) { }
        }
        try { Directory.Delete(data, true); } catch (IOException) { }
    }
}

public class RoomTests
{
    const string InRoom = "[PanelInRoom]", List = "[PanelRoomList]";

    /// <summary>
    /// Builds the text a room slot shows, e.g. Slot("actorA", "name", "阿明") gives actorA/name "阿明".
    /// </summary>
    static string Slot(string actor, string field, string text) { return actor + "/" + field + " \"" + text + "\""; }

    // Three rooms announce each second: the listener keeps all three listed.
    [LanFact]
    public void RoomsAnnouncedByThreeHostsAreListedAndDropOutWhenTheirHostLeaves()
    {
        // Players a, c and d host rooms while b only listens.
        using (var lan = new Lan("阿明", "小红", "老王", "小李"))
        {
            var p = lan.Players; Player a = p[0], b = p[1], c = p[2], d = p[3];
            lan.ToRoomList();
            // The remind line is shown while the list is empty.
            Assert.Contains("/RoomList/remind", b.Screen);
            foreach (var host in new[] { a, c, d }) host.Send("press UI.SceneRoom CreateRoom");
            Func<bool> three = () => b.Shows("\"阿明的房间\"") && b.Shows("\"老王的房间\"") && b.Shows("\"小李的房间\"");
            lan.Until(() => three() && a.Shows(InRoom), "three rooms listed", a, b, c, d);
            // Waiting 3 seconds and looking again shows the rooms are still listed, so they kept
            // being announced.
            b.Send("wait 3");
            b.Ask();
            b.Take();
            Assert.True(three(), "three rooms still listed\n" + b.Screen);
            // Both the first list item and its clones show one of two seats taken.
            Assert.Contains("/RoomItem/size \"1/2\"", b.Screen);
            Assert.Contains("/RoomItem(Clone)/size \"1/2\"", b.Screen);
            Assert.DoesNotContain("/RoomList/remind", b.Screen);
            // The creator sits in slot A of the room it hosts; slot B waits.
            Assert.Contains(Slot("actorA", "name", "阿明"), a.Screen);
            Assert.Contains(Slot("actorA", "stateText", "未准备"), a.Screen);
            Assert.Contains(Slot("actorB", "stateText", "等待加入"), a.Screen);

            a.Send("press UI.PanelInRoom Back");
            // When a leaves, its room drops off b's list, and a, back on the list, sees c's room.
            lan.Until(() => !b.Shows("阿明的房间") && b.Shows("老王的房间") && b.Shows("小李的房间") && a.Shows("老王的房间"), "a's room gone, a lists c's", a, b, c);
            Assert.Contains(List, a.Screen);

            b.Send("press UI.PanelRoomList Back");
            lan.Until(() => b.Shows("scene Lobby"), "back in the lobby", b);
        }
    }

    [LanFact]
    public void JoinedPlayersSeeEachOtherAndBothReadyLoadTheBattleInTheChosenView()
    {
        using (var lan = new Lan("阿明", "小红"))
        {
            Player a = lan.Players[0], b = lan.Players[1];
            lan.ToRoomList();
            // AR is the default view.
            Assert.Contains("/Room/ar_img", a.Screen);
            foreach (var icon in new[] { "mr_img", "ar_img", "mr_img" })
            {
                a.Send("press UI.SceneRoom Btn_SelectBattleSeeMode");
                // The new icon must show and the other must be gone.
                lan.Until(() => a.Shows("/Room/" + icon) && !a.Shows(icon == "mr_img" ? "/ar_img" : "/mr_img"), icon, a);
            }
            a.Send("press UI.SceneRoom CreateRoom");
            lan.Until(() => b.Shows("\"阿明的房间\""), "room listed", a, b);
            b.Send("press UI.RoomItem Join");
            lan.Until(() => a.Shows(Slot("actorB", "name", "小红")) && b.Shows(Slot("actorA", "name", "阿明")), "each sees the other", a, b);
            Assert.Contains(Slot("actorB", "stateText", "等待准备"), a.Screen);
            Assert.Contains(Slot("actorA", "stateText", "等待准备"), b.Screen);
            Assert.Contains(Slot("actorB", "stateText", "未准备"), b.Screen);

            a.Send("press UI.PanelInRoom Confirm");
            lan.Until(() => a.Shows(Slot("actorA", "stateText", "已准备")) && b.Shows(Slot("actorA", "stateText", "已准备")), "a ready on both", a, b);
            // One ready player is not enough: b stays in the Room scene.
            Assert.Contains("scene Room", b.Screen);

            b.Send("press UI.PanelInRoom Confirm");
            lan.Until(() => a.Shows("scene BattleOnline_MR") && b.Shows("scene BattleOnline_AR"), "both in battle", a, b);
        }
    }

    [LanFact]
    public void ThirdPlayerIsTurnedAwayAndLeavingOrLosingTheHostReturnsToTheList()
    {
        using (var lan = new Lan("阿明", "小红", "老王"))
        {
            var p = lan.Players; Player a = p[0], b = p[1], c = p[2];
            lan.ToRoomList();
            a.Send("press UI.SceneRoom CreateRoom");
            lan.Until(() => b.Shows("\"阿明的房间\"") && c.Shows("\"阿明的房间\""), "room listed", a, b, c);
            // b and c tap the room at once (both idle first, each 0.2 s past its last answer): the host takes the first to
            // connect; the other, counted third, is told "room full" (103) and goes back to the list. From here b is in.
            System.Threading.Thread.Sleep(500);
            b.Send("press UI.RoomItem Join");
            c.Send("press UI.RoomItem Join");
            string inside = null;
            lan.Until(() =>
            {
                // Whoever shows the in-room panel got in; the other must be back on a list that no
                // longer shows the full room.
                inside = b.Shows(InRoom) ? "小红" : "老王";
                Player late = inside == "小红" ? c : b;
                return !late.Shows(InRoom) && late.Shows(List) && !late.Shows("阿明的房间") && a.Shows(Slot("actorB", "name", inside));
            }, "one let in, one turned away", a, b, c);
            // Swaps so that from here on b is the player inside and c the one turned away.
            if (inside == "老王") { var first = c; c = b; b = first; }
            // Logs come on their own pipe, after the screen that shows the outcome.
            lan.Until(() => c.Log.Contains("OnConnected") && a.Log.Contains("clientsCount:3 / currRoomMaxPlayerCount:2"), "c was let in, then counted", a, c);

            b.Send("press UI.PanelInRoom Back");
            // When b leaves, slot B is free again and b's list shows the room again.
            lan.Until(() => a.Shows(Slot("actorB", "stateText", "等待加入")) && b.Shows("\"阿明的房间\""), "b left", a, b);
            // The give-up timer of b's first join (2 s, never cancelled) must have run out before b joins again.
            a.Send("wait 2");
            b.Send("wait 2");

            b.Send("press UI.RoomItem Join");
            lan.Until(() => b.Shows(Slot("actorA", "name", "阿明")), "b back in", a, b);
            a.Send("press UI.PanelInRoom Back");
            // When the host leaves, the guest gets the room-disconnected alert.
            lan.Until(() => b.Shows("\"房间已断开\""), "host lost", a, b);
            b.Send("press DialogAlert BtnCloseCli");
            lan.Until(() => b.Shows(List) && !b.Shows(InRoom) && !b.Shows("阿明的房间"), "b on the list", a, b);
        }
    }

    [LanFact]
    public void JoiningAHostThatDoesNotAnswerIsGivenUp()
    {
        using (var lan = new Lan("阿明", "小红"))
        {
            Player a = lan.Players[0], b = lan.Players[1];
            lan.ToRoomList();
            a.Send("press UI.SceneRoom CreateRoom");
            lan.Until(() => b.Shows("\"阿明的房间\""), "room listed", a, b);
            // Cuts a's cable so the join gets no answer.
            lan.Cable(0, false);
            // Counts earlier disconnect lines so that only a new one counts as the join being
            // given up.
            int before = b.Log.Split('\n').Count(l => l.Contains("BUNetManager >>>>>>>>>>>>>>> Disconnect"));
            b.Send("press UI.RoomItem Join");
            lan.Until(() => b.Log.Split('\n').Count(l => l.Contains("BUNetManager >>>>>>>>>>>>>>> Disconnect")) > before, "given up", b);
            // The join was given up without ever connecting.
            Assert.DoesNotContain("OnConnected", b.Log);
            Assert.Contains(List, b.Screen);

            // With the cable back, the room reappears and the join succeeds.
            lan.Cable(0, true);
            lan.Until(() => b.Shows("\"阿明的房间\""), "listed again", a, b);
            b.Send("press UI.RoomItem Join");
            lan.Until(() => a.Shows(Slot("actorB", "name", "小红")), "joined after all", a, b);
        }
    }
}
