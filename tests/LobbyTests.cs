// Tests of the Lobby: notice, user info, log out, mode buttons, rankings, handbook, app list, activation entry.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UI;

public class LobbyTests
{
    static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

    // Logged in with the desktop test account and in the Lobby; returns the data folder.
    static string EnterLobby()
    {
        // The desktop account is logged in with a fresh data folder, then StartGame is pressed.
        string data = EntryTests.LogIn();
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Assert.True(Host.Until(() => Host.Live<PanelLobbyUp>() != null));
        return data;
    }

    // Another player known to the server, with some battles behind him (each gives 20 exp and 10 points).
    static void Player(string openid, int battles, string nickname = null)
    {
        // The password follows the game's rule, the MD5 of the openid, so a seeded account with
        // the desktop openid is the one the Lobby later logs in with.
        string password = EntryTests.Md5(openid);
        Post("users/register", "openid=" + openid + "&password=" + password + "&nickname=" + (nickname ?? openid) +
            "&headimgurl=http://img.example/" + openid + ".png", null);
        // users/auth returns JSON whose access_token is sent as a bearer token on each exp
        // request.
        string token = LitJson.JsonMapper.ToObject(Post("users/auth", "openid=" + openid + "&password=" + password, null))["access_token"].ToString();
        // Each exp request counts as one battle. For example, 3 battles give 60 exp and 30 points.
        var rng = new System.Random(openid.GetHashCode());
        for (int i = 0; i < battles; i++)
        {
            var envelope = new byte[128];
            rng.NextBytes(envelope);
            // The base64 text can contain +, / and =, so it is escaped before it goes into the
            // form body.
            Post("users/exp_change_request", "data=" + Uri.EscapeDataString(Convert.ToBase64String(envelope)), token);
        }
    }

    static string Post(string path, string form, string token)
    {
        // WebClient throws on an error status, so a failed seed request fails the test at once.
        using (var wc = new WebClient())
        {
            wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            if (token != null) wc.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            return wc.UploadString("http://127.0.0.1:" + Host.Port + "/api/" + path, form);
        }
    }

    [Fact]
    public void NoticeShowsOncePerLogin()
    {
        EnterLobby();
        // The wait includes the sprite, because the notice image loads after the panel appears.
        Assert.True(Host.Until(() => Host.Live<PanelNotice>() != null && Host.Live<PanelNotice>().noticeImage.sprite != null));
        Assert.NotNull(Host.Live<BUNetManager>());
        // Going to Activate and back re-enters the Lobby within the same login.
        Host.Do("press PanelNotice CloseBtn", "press UI.PanelLobbyBottom GotoActivate", "press UI.SceneActivateManager OnBackBtnClick");
        Assert.True(Host.Until(() => Host.Live<PanelLobbyUp>() != null));
        // With a 1-second limit, false means no notice appeared on re-entry.
        Assert.False(Host.Until(() => Host.Live<PanelNotice>() != null, 1));
        // Logging out and in again with the other button makes the next Lobby entry show the
        // notice again.
        Host.Do("press UI.PanelLobbyUp OnHeadCli", "press DialogConfirm BtnYesCli", "press UI.SceneEntryUIManager BtnClickActionHandler QQLogin");
        Assert.True(Host.Until(() => Host.Shows("panelStartGamePanel")));
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        Assert.True(Host.Until(() => Host.Live<PanelNotice>() != null));
    }

    [Fact]
    public void UserInfoShowsLevelExpBarPointsAndPhoto()
    {
        // The server is reset so the desktop account's battle count starts from zero.
        Host.ResetServer();
        Player("AAAAAAAAAA2", 6, "BBBBBB");   // the desktop account: exp 120, level 2, 60 points
        string data = EnterLobby();
        var up = Host.Live<PanelLobbyUp>();
        Assert.Equal("BBBBBB", up.nameText.text);
        Assert.Equal("2", up.levelText.text);
        Assert.Equal("60", up.pointText.text);
        Assert.Equal(0.7f, up.expSlider.fillAmount, 3);   // (120 - 50) / 100
        // The photo arrives after the text fields. It is also cached in the data folder under
        // UserPhotos, named by openid.
        Assert.True(Host.Until(() => up.photo.sprite != null));
        Assert.True(File.Exists(Path.Combine(data, "UserPhotos", "AAAAAAAAAA2.png")));
    }

    [Fact]
    public void GuestSeesZerosAndIsRefusedTheRankings()
    {
        Host.Boot("Entry");
        Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler GuestLogin", "press DialogConfirm BtnYesCli");
        Assert.True(Host.Until(() => Host.Live<PanelLobbyUp>() != null));
        var up = Host.Live<PanelLobbyUp>();
        // A guest has level 0, points 0 and an empty exp bar.
        Assert.Equal(new object[] { "0", "0", 0f }, new object[] { up.levelText.text, up.pointText.text, up.expSlider.fillAmount });
        Host.Do("press UI.PanelLobbyBottom GotoRankingList");
        Assert.True(Host.Shows("\"游客无法参与排行!\""));
        // The refusal alert replaces the ranking panel, which never opens.
        Assert.Null(Host.Live<PanelRanking>());
    }

    [Fact]
    public void LogOutClearsTheAccountAndReturnsToEntry()
    {
        string data = EnterLobby();
        Host.Do("press UI.PanelLobbyUp OnHeadCli");
        Assert.True(Host.Shows("\"是否要退出当前账号?\""));
        Host.Do("press DialogConfirm BtnNoCli");
        Assert.Equal("Lobby", Scene());
        Host.Do("press UI.PanelLobbyUp OnHeadCli", "press DialogConfirm BtnYesCli");
        Assert.True(Host.Until(() => Host.Shows("/Canvas/Entry/userLoginPanel")));
        // Logging out empties PlayerPrefs.txt, so the next start has no saved account.
        Assert.Equal("", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")).Trim());
        Assert.DoesNotContain("panelStartGamePanel", Host.Screen());
    }

    // The modes not open yet (AR, one-player, more) share one alert; the MR mode's refusal is in ActivateTests.
    [Fact]
    public void ModeButtonsAlert()
    {
        EnterLobby();
        Host.Do("press UI.PanelLobbyMain GotoARScene");
        Assert.Equal("该模块尚未开通！", Host.Live<DialogAlert>().text.text);
        // The alert leaves the player in the Lobby.
        Assert.Equal("Lobby", Scene());
    }

    [Fact]
    public void ShowModeAndPrizeDrawOpen()
    {
        EnterLobby();
        Host.Do("press UI.PanelLobbyMain GotoPrizeDraw");
        Assert.True(Host.Shows("/Canvas/PanelPrizeDraw(Clone)"));
        Host.Do("press UI.PanelLobbyMain GotoShowMode");
        // Show mode loads its own scene. Prize draw only adds a panel to the Lobby canvas.
        Assert.True(Host.Until(() => Scene() == "Show" && Host.Live<UI_ShowManager>() != null));
    }

    [Fact]
    public void RankingsListEachTabWithMedalsAndMyRank()
    {
        // Three players with 3, 1 and 0 battles have 30, 10 and 0 points. The desktop account has
        // none and ranks fourth.
        Host.ResetServer();
        Player("p-gold", 3, "金");
        Player("p-silver", 1, "银");
        Player("p-bronze", 0, "铜");
        EnterLobby();
        Host.Do("press UI.PanelLobbyBottom GotoRankingList");
        Assert.True(Host.Until(() => Host.Live<PanelRanking>() != null && Host.Live<PanelRanking>().valueText.text == "积分"));
        var panel = Host.Live<PanelRanking>();
        // Each row is the medal sprite name for the top three, otherwise the rank number text,
        // followed by name and value. Only active rows are counted.
        Func<string> rows = () => string.Join(",", panel.content.GetComponentsInChildren<RankingItem>().Where(r => r.gameObject.activeSelf)
            .Select(r => (r.num.gameObject.activeSelf ? r.num.sprite.name : r.numBText.text) + r.nameText.text + r.valueText.text));
        Assert.Equal("one金30,two银10,three铜0,4BBBBBB0", rows());
        Assert.Equal("4", panel.itemMySelf.numBText.text);
        Host.Do("press UI.PanelRanking ShowLevelRanking");
        Assert.True(Host.Until(() => panel.valueText.text == "等级"));
        // Sixty exp reaches level 2, while 20 exp and 0 exp stay at level 1, so the order follows
        // the battles.
        Assert.Equal("one金Lv.2,two银Lv.1,three铜Lv.1,4BBBBBBLv.1", rows());
        Host.Do("press UI.PanelRanking ShowWinningRanking");
        Assert.True(Host.Until(() => panel.valueText.text == "胜场"));
        Assert.Equal("BBBBBB0 场", panel.itemMySelf.nameText.text + panel.itemMySelf.valueText.text);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");   // the server can't be reached
        Host.Do("press UI.PanelRanking ShowPointRanking");
        // The wait panel's disappearance shows the failed request has ended. The tab then keeps
        // the win-count title instead of switching.
        Assert.True(Host.Until(() => !Host.Shows("PanelWait")));
        Assert.Equal("胜场", panel.valueText.text);
        Host.Do("press UI.PanelRanking Close");
        Assert.Null(Host.Live<PanelRanking>());
    }

    [Fact]
    public void HandbookTabsGreyInactiveCardsAndAlertOnThem()
    {
        EnterLobby();
        Host.Do("press UI.PanelLobbyBottom GotoHandbook");
        var book = Host.Live<PanelHandBook>();
        Func<PanelHandBookItem[]> items = () => UnityEngine.Object.FindObjectsOfType<PanelHandBookItem>().Where(i => i.gameObject.activeInHierarchy).ToArray();
        // The opening tab lists ten cards, and none is active, so each uses the grey material.
        Assert.Equal(10, items().Length);
        Assert.All(items(), i => Assert.Same(book.grayMaterial, i.GetComponent<Image>().material));
        Host.Do("press UI.PanelHandBookItem OnItemClick");
        Assert.Equal("该卡片未激活\n请到激活系统激活该卡片！", Host.Live<DialogAlert>().text.text);
        Assert.False(book.photoshowPanel.activeSelf);
        Host.Do("press DialogAlert BtnCloseCli", "press UI.PanelHandBook ShowSkillHandBook");
        // The skill tab shows 21 cards, including these three numbers in this order.
        Assert.Equal("2001,2002,2021", string.Join(",", items().Select(i => i.name).Where(n => n == "2001" || n == "2002" || n == "2021")));
        Assert.Equal(21, items().Length);
        // The first scene card isn't grey, and clicking it opens the big view instead of the
        // alert.
        Host.Do("press UI.PanelHandBook ShowSceneHandBook", "press UI.PanelHandBookItem OnItemClick");
        Assert.NotSame(book.grayMaterial, items()[0].GetComponent<Image>().material);
        Assert.True(book.photoshowPanel.activeSelf);
        // The first Close only hides the big view. The second Close removes the panel.
        Host.Do("press UI.PanelHandBook Close");
        Assert.False(book.photoshowPanel.activeSelf);
        Host.Do("press UI.PanelHandBook Close");
        Assert.Null(Host.Live<PanelHandBook>());
    }

    [Fact]
    public void HandbookBigViewPagesByCardNumber()
    {
        EnterLobby();
        Host.Do("press UI.PanelLobbyBottom GotoHandbook");
        var book = Host.Live<PanelHandBook>();
        // Behind the card check: the big view of an (inactive) card, as paging shows it.
        typeof(PanelHandBook).GetMethod("ShowHandBookBig", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(book, new object[] { "UI/HandBook/Player/1006", false });
        var big = book.photoshowPanel.transform.Find("Image").GetComponent<Image>();
        Assert.Equal("1006", big.sprite.name);
        Assert.Same(book.grayMaterial, big.material);
        // Two steps from 1006 reach 1008. Stepping past the last card leaves the view unchanged.
        Host.Do("press UI.PanelHandBook NextBigImage", "press UI.PanelHandBook NextBigImage");
        Assert.Equal("1008", big.sprite.name);
        Host.Do("press UI.PanelHandBook NextBigImage");   // there is no card 1009: the view stays
        Assert.Equal("1008", big.sprite.name);
        Host.Do("press UI.PanelHandBook PreviousBigImage");
        Assert.Equal("1007", big.sprite.name);
    }

    [Fact]
    public void AppListItemsOpenTheirUrlsAndStoreLinkOpens()
    {
        EnterLobby();
        // The three clicks record only two URLs, in click order.
        Host.Do("press UI.PanelLobbyBottom GotoAPPList", "click Game2", "click Game3", "click Game1");
        Assert.Equal(new[] { "https://apps.example/puzzle", "https://apps.example/card-battle" }, EngineHost.OpenedURLs);
        Host.Do("press UI_APPSkip Btn_Close");
        Assert.Null(Host.Live<UI_APPSkip>());
        Host.Do("press UI.PanelLobbyBottom GotoAPPStore");
        // The store link is appended to the same list of opened URLs.
        Assert.Equal("https://store.example/shop/view_shop.htm", EngineHost.OpenedURLs.Last());
    }

    [Theory]
    [InlineData("press UI.SceneActivateManager OnBackBtnClick")]
    [InlineData("key Escape")]
    public void ActivationEntryAndBack(string back)
    {
        EnterLobby();
        Host.Do("press UI.PanelLobbyBottom GotoActivate");
        Assert.True(Host.Until(() => Scene() == "Activate" && Host.Live<UI.SceneActivateManager>() != null));
        // Both the back button and Escape return to the Lobby with the same account still shown.
        Host.Do(back);
        Assert.True(Host.Until(() => Host.Live<PanelLobbyUp>() != null));
        Assert.Equal("BBBBBB", Host.Live<PanelLobbyUp>().nameText.text);
    }
}
