// Tests of card activation: the activated list read at login and activating a card by QR code (always refused).
using System.Reflection;
using Activate;
using UnityEngine;
using Xunit;

public class ActivateTests
{
    const string Refusal = "激活失败：该激活码无效";

    /// <summary>
    /// Later steps press StartGame, which needs the start-game panel that appears only after this
    /// login.
    /// </summary>
    static void Login()
    {
        Host.Boot("Entry");
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler WeChatLogin");
        Assert.True(Host.Until(() => Host.Shows("panelStartGamePanel")));
    }

    /// <summary>
    /// Instance is a non-public static property, so it is read by reflection.
    /// </summary>
    static ActivateManager Manager()
    {
        return (ActivateManager)typeof(ActivateManager).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    [Fact]
    public void LoginReadsTheListAndNoCardNorMRModeIsActive()
    {
        Login();
        Assert.False(Manager().IsMRModeActived);
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Assert.True(Host.Until(() => Host.Live<UI.PanelLobbyMain>() != null));
        Host.Do("press UI.PanelLobbyMain GotoMRScene");
        Assert.Contains("您未激活该功能", Host.Screen());
        // The refusal keeps the player in the lobby rather than leaving it.
        Assert.NotNull(Host.Live<UI.PanelLobbyMain>());
    }

    [Fact]
    public void ScannedCodesAreRefusedATapRescansAndBackGoesToLobby()
    {
        Login();
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Assert.True(Host.Until(() => Host.Live<UI.PanelLobbyBottom>() != null));
        Host.Do("press UI.PanelLobbyBottom GotoActivate");
        Assert.True(Host.Until(() => Host.Live<UI.PanelScanner>() != null));
        Assert.Null(Host.Live<Dialog>());
        // Each code runs the whole cycle, so the second round also checks that the tap really
        // restored scanning.
        foreach (var code in new[] { "PPK-F1001", "PPK-MR" })
        {
            Example.Program.Do("scan " + code);
            Assert.True(Host.Until(() => Host.Shows("正在激活中。。。")));
            Assert.False(Host.Live<UI.PanelScanner>().enabled);
            Assert.True(Host.Until(() => Host.Shows(Refusal)));
            // A code read while the dialog is up is not taken.
            Example.Program.Do("scan PPK-RS2001");
            // One frame is run so that a scan that had been taken would already show the
            // activating text.
            EngineHost.Frame();
            Assert.Contains(Refusal, Host.Screen());
            Assert.DoesNotContain("正在激活中", Host.Screen());
            Host.Do("tap");
            Assert.Null(Host.Live<Dialog>());
            Assert.True(Host.Live<UI.PanelScanner>().enabled);
        }
        Host.Do("press UI.SceneActivateManager OnBackBtnClick");
        Assert.True(Host.Until(() => Host.Live<UI.PanelLobbyMain>() != null));
        // A refused code activates nothing, so card 1001 stays inactive.
        Assert.False(Manager().IsActived("1001"));
    }

    [Fact]
    public void NoServerShowsNoNetwork()
    {
        Host.Boot("Activate");
        GameServer.Stop();
        try
        {
            Example.Program.Do("scan PPK-F1001");
            Assert.True(Host.Until(() => Host.Shows("无法连接网络！")));
        }
        finally
        {
            // The finally block makes Host.ResetServer run even when the wait above fails.
            Host.ResetServer();
        }
    }

    // Behind the check: the state after an accepted code (its serial kept, the list re-read) gives the
    // success text by the serial's kind; nothing is activated.
    [Theory]
    [InlineData("PPK-RS2001", "技能卡：<color=#ffff00><size=50>普通攻击")]
    [InlineData("PPK-F1001", "角色卡：<color=#ffff00><size=50>角色1001")]
    [InlineData("PPK-MR", "恭喜你！\n<color=#ffff00><size=50>MR模式")]
    public void SuccessTextNamesTheCardKind(string serial, string text)
    {
        Host.Boot("Entry");
        Host.Boot("Activate");
        var c = ActivationController.instance;
        typeof(ActivationController).GetField("currSerial", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, serial);
        typeof(ActivationController).GetMethod("ReadActivedListCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { true });
        Assert.Contains(text, c.dialog.text.text);
        Assert.EndsWith("激活成功", c.dialog.text.text);
    }
}
