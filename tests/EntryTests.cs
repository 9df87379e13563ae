// Tests of the Entry scene: start-up and account.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots a scene through Host, which gives it a fresh engine and data folder. It then
/// drives buttons with press lines and checks three things: the screen text, PlayerPrefs and the
/// account manager's state. Host turns off parallel test runs, because the tests share environment
/// variables and game statics.
/// </summary>
public class EntryTests
{
    /// <summary>
    /// The trailing space keeps the button name appended after it a separate word of the press
    /// line.
    /// </summary>
    const string Entry = "UI.SceneEntryUIManager BtnClickActionHandler ";

    // A fresh start of the app on Entry, logged in with the desktop test account; returns the data folder.
    internal static string LogIn(string data = null)
    {
        UI.SceneLobby.noticeIsShowed = false;   // a static: a new start of the app begins with it unset
        // Passing the data folder of an earlier run keeps its saved PlayerPrefs, so that boot
        // starts with the stored account. With null, Host creates a new empty folder.
        data = Host.Boot("Entry", data);
        Host.Do("press " + Entry + "WeChatLogin");
        // Until runs the engine for up to 10 seconds and returns false if the start panel never
        // shows, so a failed login fails here rather than later in the caller.
        Assert.True(Host.Until(StartPanelShown));
        return data;
    }

    /// <summary>
    /// The screen text is matched by substring, so the path must appear exactly as the screen dump
    /// writes it.
    /// </summary>
    static bool StartPanelShown() { return Host.Shows("/Canvas/Entry/panelStartGamePanel"); }

    /// <summary>
    /// The tests notice a fresh authentication when this value changes.
    /// </summary>
    internal static string Token() { return (string)Prop("Token"); }

    static object Prop(string name)
    {
        var am = Host.Live<Account.AccountManager>();
        // Live returns the first active AccountManager or null. GetProperty returns null if no
        // non-public instance property has that name, so either case throws here.
        return am.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(am);
    }

    internal static string Md5(string s)
    {
        using (var md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
    }

    [Fact]
    public void StartUpShowsVersionAndLoginPanel()
    {
        // With an empty data folder there is no saved account, so the login panel shows and the
        // start panel does not.
        Host.Boot("Entry");
        var screen = Host.Screen();
        Assert.Contains("\"Version 1.0.0 Build 1\"", screen);
        Assert.Contains("/Canvas/Entry/userLoginPanel", screen);
        Assert.DoesNotContain("panelStartGamePanel", screen);
    }

    // On the desktop both sign-in buttons take the same path, the test account.
    [Fact]
    public void DesktopLoginShowsStartPanelWithNickname()
    {
        Host.Boot("Entry");
        Host.Do("press " + Entry + "WeChatLogin");
        Assert.True(Host.Until(StartPanelShown));
        var screen = Host.Screen();
        Assert.Contains("/Canvas/Entry/nickname \"BBBBBB\"", screen);
        Assert.DoesNotContain("userLoginPanel", screen);
        // The stored password is the MD5 of the desktop account's openid, never the openid itself.
        Assert.Equal(Md5("AAAAAAAAAA2"), PlayerPrefs.GetString("password"));
        // A non-empty token shows that the login went as far as authentication, not just a panel
        // change.
        Assert.False(string.IsNullOrEmpty(Token()));
    }

    /// <summary>
    /// Each row gives a button, the gender the sign-in reports and the account type the game stores
    /// for that button.
    /// </summary>
    [Theory]
    [InlineData("QQLogin", "M", "qq")]
    [InlineData("WeChatLogin", "F", "weixin")]
    public void AndroidLoginGoesThroughTheSignIn(string button, string gender, string type)
    {
        Host.Boot("Entry");
        // These variables are set after Boot because Boot clears UNITY_PLATFORM. The assertions
        // below show that the openid, nickname and gender come from the SIGNIN_ variables.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
        Environment.SetEnvironmentVariable("SIGNIN_OPENID", "droid-" + button);
        Environment.SetEnvironmentVariable("SIGNIN_NICKNAME", "小明" + button);
        Environment.SetEnvironmentVariable("SIGNIN_GENDER", gender);
        try
        {
            Host.Do("press " + Entry + button);
            Assert.True(Host.Until(StartPanelShown));
            // The non-ASCII nickname checks that it reaches the screen intact.
            Assert.True(Host.Shows("nickname \"小明" + button + "\""));
            Assert.Equal(gender, PlayerPrefs.GetString("gender"));
            Assert.Equal(type, PlayerPrefs.GetString("type"));
            Assert.Equal(Md5("droid-" + button), PlayerPrefs.GetString("password"));
        }
        finally
        {
            // This runs in finally so that a failing assertion doesn't leave Android mode or
            // sign-in data set for later tests.
            foreach (var v in new[] { "UNITY_PLATFORM", "SIGNIN_OPENID", "SIGNIN_NICKNAME", "SIGNIN_GENDER" })
                Environment.SetEnvironmentVariable(v, null);
        }
    }

    [Fact]
    public void ServerDownAlertsAndKeepsTheLoginPanel()
    {
        Host.Boot("Entry");
        // Binding port 0 lets the system pick a free port. Stopping the listener leaves a port
        // nothing listens on, so connections through this proxy are refused.
        var closed = new TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // This overrides the proxy that Boot set. The next Boot sets it back.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        Host.Do("press " + Entry + "WeChatLogin");
        Assert.True(Host.Until(() => Host.Shows("\"登录失败！\"")));
        var screen = Host.Screen();
        Assert.Contains("\"网络连接失败!\"", screen);
        Assert.Contains("/Canvas/Entry/userLoginPanel", screen);
        Assert.DoesNotContain("panelStartGamePanel", screen);
    }

    [Fact]
    public void GuestConfirmsAndEntersTheLobby()
    {
        Host.Boot("Entry");
        Host.Do("press " + Entry + "GuestLogin");
        Assert.True(Host.Shows("\"游客将无法参与经验记录与战榜排行\""));
        // Answering No keeps the game on Entry. The guest login is then repeated and answered Yes
        // to reach the Lobby.
        Host.Do("press DialogConfirm BtnNoCli");
        Assert.Equal("Entry", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Host.Do("press " + Entry + "GuestLogin", "press DialogConfirm BtnYesCli");
        Assert.True(Host.Until(() => Host.Live<UI.PanelLobbyUp>() != null));
        // A guest's name is the fixed prefix followed by exactly four digits.
        Assert.Matches("^游客[0-9]{4}$", Host.Live<UI.PanelLobbyUp>().nameText.text);
        // A guest leaves no openid in PlayerPrefs.
        Assert.Equal("", PlayerPrefs.GetString("openId"));
    }

    [Fact]
    public void SecondStartLogsInWithTheSavedAccount()
    {
        // LogIn's data folder is reused so that the second boot finds the saved account.
        string data = LogIn();
        string first = Token();
        Host.Boot("Entry", data);
        // This is checked right after boot: the saved account skips the login panel even before
        // the start panel appears.
        Assert.DoesNotContain("userLoginPanel", Host.Screen());
        Assert.True(Host.Until(StartPanelShown));
        Assert.True(Host.Shows("nickname \"BBBBBB\""));
        // Each start authenticates again, so the token differs from the first one.
        Assert.NotEqual(first, Token());
    }

    [Fact]
    public void SavedAccountWithWrongPasswordIsRefused()
    {
        string data = LogIn();
        PlayerPrefs.SetString("password", "not-the-password");
        // Save writes the changed password into the data folder before the reboot reads it.
        PlayerPrefs.Save();
        Host.Boot("Entry", data);
        Assert.True(Host.Until(() => Host.Shows("\"授权失败!\"")));
        Assert.True(Host.Until(() => Host.Shows("\"登录失败！\"")));
        Assert.DoesNotContain("panelStartGamePanel", Host.Screen());
    }

    [Fact]
    public void SavedAccountWithoutPasswordIsRefused()
    {
        string data = LogIn();
        // An empty password ends in a different error alert than a wrong one.
        PlayerPrefs.SetString("password", "");
        PlayerPrefs.Save();
        Host.Boot("Entry", data);
        Assert.True(Host.Until(() => Host.Shows("\"登录失败！\"")));
        Assert.True(Host.Shows("\"服务器错误!\""));
    }

    [Fact]
    public void StartGameLoadsTheLobby()
    {
        LogIn();
        Host.Do("press " + Entry + "StartGame");
        Assert.True(Host.Until(() => Host.Live<UI.SceneLobby>() != null));
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData("Entry")]
    [InlineData("Lobby")]
    public void SecondEscapeWithinTheTipQuits(string scene)
    {
        Host.Boot(scene);
        // The first Escape only shows the tip.
        Host.Do("key Escape");
        Assert.NotNull(Host.Live<QuitTip>());
        // After 2.1 seconds the tip is gone, so the next Escape only shows it again. The Escape
        // after that comes while the tip is up, and it quits.
        EngineHost.Run(2.1f);
        Assert.Null(Host.Live<QuitTip>());
        Host.Do("key Escape");
        Assert.False(EngineHost.QuitRequested);
        Host.Do("key Escape");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TokenIsRefreshedOnFocusAndAfter3300Seconds()
    {
        LogIn();
        string t1 = Token();
        // Losing focus doesn't refresh the token. Regaining focus does.
        EngineHost.Focus(false);
        Host.Do("wait 1");
        Assert.Equal(t1, Token());
        EngineHost.Focus(true);
        Assert.True(Host.Until(() => Token() != t1));
        string t2 = Token();
        // After the focus refresh, 3290 seconds pass with no refresh. Ten more, 3300 in all, bring
        // one.
        EngineHost.Run(3290);
        Assert.Equal(t2, Token());
        EngineHost.Run(10);
        Assert.True(Host.Until(() => Token() != t2));
    }
}
