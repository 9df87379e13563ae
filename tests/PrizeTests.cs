// Tests of the prize draw (Lobby panel): prize list, draw, draws earned by a scanned code, prize record, claim.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from Open, which resets the server and app, signs in and opens the prize panel;
/// the draw, scan, record and claim flows are then driven by Host.Do commands and checked on the
/// live panels and dialogs. Seed 1 makes the first draw a win and seed 2 a loss, and an alert read
/// through Alert is the usual way a test sees the outcome.
/// </summary>
public class PrizeTests
{
    // A fresh server (its draws seeded: 1 wins the first draw, 2 loses it), a fresh app, logged in, prize draw open.
    static PanelPrizeDraw Open(int? seed = null, bool guest = false)
    {
        // int?.ToString() gives the plain number, and a null value removes the variable, so
        // ResetServer starts unseeded when no seed is passed.
        Environment.SetEnvironmentVariable("GAME_SERVER_SEED", seed.HasValue ? seed.ToString() : null);
        Host.ResetServer();
        // Cleared right after the reset so the next test's ResetServer does not inherit this seed.
        Environment.SetEnvironmentVariable("GAME_SERVER_SEED", null);
        PanelPrizeDraw.Token = "YOUR_JWT_TOKEN";
        DialogInputPrizeCode.mTextEditor = null;
        Host.Boot("Entry");
        if (guest)
        {
            // The guest path has a confirm dialog that must be answered before the lobby opens.
            Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler GuestLogin", "press DialogConfirm BtnYesCli");
        }
        else
        {
            // The WeChat path shows the start-game panel first, and StartGame can only be pressed
            // once that panel is up.
            Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler WeChatLogin");
            Assert.True(Host.Until(() => Host.Shows("panelStartGamePanel")));
            Host.Do("press UI.SceneEntryUIManager BtnClickActionHandler StartGame");
        }
        Assert.True(Host.Until(() => Host.Live<UI.PanelLobbyMain>() != null));
        Host.Do("press UI.PanelLobbyMain GotoPrizeDraw");
        // The panel is returned only once the item named item_3 is on screen, so callers see a
        // filled prize list.
        Assert.True(Host.Until(() => Host.Shows("/item_3 [PrizeItem]")));
        return Host.Live<PanelPrizeDraw>();
    }

    /// <summary>
    /// Waits for an alert dialog and returns its text; the test fails if none appears before
    /// Host.Until gives up.
    /// </summary>
    static string Alert()
    {
        Assert.True(Host.Until(() => Host.Live<DialogAlert>() != null));
        return Host.Live<DialogAlert>().text.text;
    }

    /// <summary>
    /// Presses draw once and returns the result dialog only after both it and the refreshed user
    /// info are in.
    /// </summary>
    static DialogPrizeDrawResult Draw()
    {
        Host.Do("press PrizeDrawCard DoPrizeDraw");
        // The result opens as the user info is fetched again; the wait panel covers the screen until it is back.
        Assert.True(Host.Until(() => Host.Live<DialogPrizeDrawResult>() != null && !Host.Shows("PanelWait")));
        return Host.Live<DialogPrizeDrawResult>();
    }

    [Fact]
    public void OpenListsPrizesWithPicturesRuleAndClose()
    {
        var panel = Open();
        // A fresh account starts with one draw, and the guide hand points at the draw while one is
        // left.
        Assert.Equal("1", panel.prizeTimes.text);
        Assert.True(panel.guideHand.activeSelf);
        // FindObjectsOfType has no guaranteed order, so the items are sorted by name to compare
        // them with the expected list.
        var items = UnityEngine.Object.FindObjectsOfType<PrizeItem>().OrderBy(i => i.name).ToArray();
        Assert.Equal(new[] { "限定角色卡", "卡牌收纳册", "纪念T恤", "对战盘" }, items.Select(i => i.text.text));
        // Pictures arrive after the names, so this waits until every item has a sprite.
        Assert.True(Host.Until(() => items.All(i => i.image.sprite != null)));
        // The panel height must be 2 × 215 = 430.
        Assert.Equal(2 * 215, ((RectTransform)panel.transform).sizeDelta.y);

        Host.Do("press PanelPrizeDraw ReadRule");
        Assert.NotNull(Host.Live<DialogPrizeDrawRule>());
        Host.Do("press DialogPrizeDrawRule Close", "press PanelPrizeDraw Close");
        Assert.Null(Host.Live<DialogPrizeDrawRule>());
        Assert.Null(Host.Live<PanelPrizeDraw>());
        Assert.NotNull(Host.Live<UI.PanelLobbyMain>());
    }

    [Fact]
    public void DrawWinsShowsCodeAndCopyHandsItToTheClaim()
    {
        // Seed 1 makes this draw a win.
        var panel = Open(1);
        Host.Do("press PrizeDrawCard DoPrizeDraw");
        Assert.True(Host.Until(() => Host.Live<PrizeDrawCard>().hand.gameObject.activeSelf));
        // The first press started the hand animation, and Draw presses again while it plays; the
        // result must still be the first draw's, so a second draw is not consumed.
        var result = Draw();   // tapped again while the hand plays: the draw stays the first one
        Assert.True(result.dialogSuccess.activeSelf);
        Assert.False(result.dialogLose.activeSelf);
        Assert.Equal("纪念T恤", result.prizeName.text);
        // The count falls from 1 to 0 and the guide hand hides once no draws are left.
        Assert.Equal("0", panel.prizeTimes.text);
        Assert.False(panel.guideHand.activeSelf);

        // Copy puts the code in the text editor, on the system clipboard and in an alert, so all
        // three are compared with the code shown on the result.
        Host.Do("press DialogPrizeDrawResult Copy");
        string code = DialogInputPrizeCode.mTextEditor.text;
        Assert.Equal("领取码:" + code, result.codeRemind.text);
        Assert.Equal(code, TextEditor.clipboard);
        Assert.Contains(code, Alert());
        // SuccessGetPrize closes the result and opens the claim dialog with the copied code
        // already filled in.
        Host.Do("press DialogAlert BtnCloseCli", "press DialogPrizeDrawResult SuccessGetPrize");
        Assert.Null(Host.Live<DialogPrizeDrawResult>());
        Assert.Equal(code, Host.Live<DialogInputPrizeCode>().codeInput.text);
    }

    [Fact]
    public void DrawLosesThenNoDrawsLeft()
    {
        // Seed 2 makes the only draw a loss.
        var panel = Open(2);
        var result = Draw();
        Assert.True(result.dialogLose.activeSelf);
        Assert.False(result.dialogSuccess.activeSelf);
        Assert.Equal("0", panel.prizeTimes.text);
        // With 0 draws left, pressing draw shows the out-of-draws alert and no result dialog.
        Host.Do("press DialogPrizeDrawResult LoseConfirm", "press PrizeDrawCard DoPrizeDraw");
        Assert.Equal("您的抽奖机会已用完!", Alert());
        Assert.Null(Host.Live<DialogPrizeDrawResult>());
    }

    [Fact]
    public void ScannedCodeEarnsADraw()
    {
        var panel = Open();
        // Scanning hides the canvas that holds the panel and shows it again afterwards.
        var canvas = panel.transform.parent.GetComponent<Canvas>();
        Host.Do("press PanelPrizeDraw GetPrizeTimesScan");
        Assert.False(canvas.enabled);
        // A valid draw code adds one draw, taking the count from 1 to 2.
        Host.Do("scan DRAW-0001");
        Assert.Equal("恭喜你获得新的抽奖机会!", Alert());
        Assert.Equal("2", panel.prizeTimes.text);
        Assert.True(canvas.enabled);
        Assert.Null(Host.Live<CanvasScan>());
    }

    [Fact]
    public void RefusedScanShowsItsMessageAndScansAgainOncePerCode()
    {
        // A guest session is answered by the server with the login-expired message, which gives a
        // refused scan.
        Open(guest: true);
        Host.Do("press PanelPrizeDraw GetPrizeTimesScan");
        CameraQRCodeScanner.HandCode("DRAW-0001");
        CameraQRCodeScanner.HandCode("DRAW-0001");
        Assert.Equal("登录已失效，请重新登录", Alert());
        Assert.False(Host.Until(() => UnityEngine.Object.FindObjectsOfType<DialogAlert>().Length > 1, 1));
        // After a refusal the scanner stays open for another try.
        Assert.NotNull(Host.Live<CanvasScan>());

        // A different code is scanned again after the alert closes and gets its own refusal.
        Host.Do("press DialogAlert BtnCloseCli", "scan DRAW-0002");
        Assert.Equal("登录已失效，请重新登录", Alert());
        // Back closes the scanner and turns the prize panel's canvas on again.
        Host.Do("press DialogAlert BtnCloseCli", "press CanvasScan Back");
        Assert.Null(Host.Live<CanvasScan>());
        Assert.True(Host.Live<PanelPrizeDraw>().transform.parent.GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void RecordListsPrizesAndCopiesACode()
    {
        Open(1);
        // The code is taken from the result text by dropping the fixed prefix.
        string code = Draw().codeRemind.text.Substring("领取码:".Length);
        Host.Do("press PanelPrizeDraw PrizeDrawRecord");
        Assert.True(Host.Until(() => Host.Live<PrizeRecordItem>() != null));
        var item = Host.Live<PrizeRecordItem>();
        Assert.Equal("纪念T恤", item.prizeName.text);
        Assert.Equal(code, item.code.text);
        // A prize not yet claimed shows its state as coloured rich text.
        Assert.Equal("<color=#ffff00>未兑换</color>", item.state.text);
        Host.Do("press PrizeRecordItem CopyCode");
        Assert.Equal(code, DialogInputPrizeCode.mTextEditor.text);
        Assert.Contains(code, Alert());
    }

    [Fact]
    public void ClaimSendsTheFormAndThePrizeIsClaimed()
    {
        Open(1);
        Draw();
        // Copy fills the claim dialog's code, Confirm moves it to the address form, and Submit
        // sends the form to the server.
        Host.Do("press DialogPrizeDrawResult Copy", "press DialogAlert BtnCloseCli", "press DialogPrizeDrawResult SuccessGetPrize",
            "press DialogInputPrizeCode Confirm", "type DialogInputPrizeCode nameInput Li Si",
            "type DialogInputPrizeCode phoneInput 13900000000", "type DialogInputPrizeCode addressInput 2 Street",
            "press DialogInputPrizeCode Submit");
        Assert.Equal("领取成功！奖品“纪念T恤”将寄往您填写的地址", Alert());
        // A successful claim closes the claim dialog.
        Assert.Null(Host.Live<DialogInputPrizeCode>());

        Host.Do("press DialogAlert BtnCloseCli", "press PanelPrizeDraw PrizeDrawRecord");
        Assert.True(Host.Until(() => Host.Live<PrizeRecordItem>() != null));
        // The record now shows the prize as claimed.
        Assert.Equal("已兑换", Host.Live<PrizeRecordItem>().state.text);
    }

    /// <summary>
    /// Each row leaves one field empty and expects that field's prompt; the last row fills all
    /// four, but C1 was never won on a fresh server, so the server's no-prize answer comes back.
    /// </summary>
    [Theory]
    [InlineData("", "Li", "139", "Road", "请输入中奖码!")]
    [InlineData("C1", "", "139", "Road", "请输入收货人名字!")]
    [InlineData("C1", "Li", "", "Road", "请输入收货人电话!")]
    [InlineData("C1", "Li", "139", "", "请输入收货地址!")]
    [InlineData("C1", "Li", "139", "Road", "没有可领取的奖品")]
    public void ClaimChecksEachFieldThenTheServerAnswers(string code, string name, string phone, string address, string message)
    {
        // No seed is needed because no draw is made; GetPrize opens the claim dialog directly.
        Open();
        Host.Do("press PanelPrizeDraw GetPrize");
        var dialog = Host.Live<DialogInputPrizeCode>();
        dialog.codeInput.text = code;
        Host.Do("press DialogInputPrizeCode Confirm");
        // Confirm goes to the second page only when a code was typed, so an empty code stops on
        // the first page with its prompt.
        Assert.Equal(code != "", dialog.dialog2.activeSelf);
        if (code != "")
        {
            dialog.nameInput.text = name;
            dialog.phoneInput.text = phone;
            dialog.addressInput.text = address;
            Host.Do("press DialogInputPrizeCode Submit");
        }
        Assert.Equal(message, Alert());
    }
}
