/*
 * Each test makes a Play, which runs WhaleHost with a new save folder and feeds it command lines.
 * Play.Shows cuts the combined output into the dumps printed at each "show", and the asserts look
 * for popup names, field texts and "call" lines that log platform calls. Saved reads a record back
 * from playerprefs.json, and Edit rewrites one between two runs, so a second Run on the same Play
 * goes on from the first with the edit applied. This class has no collection attribute; each run
 * is a separate process with its own folder.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

// Options, coupon, cloud save, achievements, share and more games, exit.
public class OptionJobTests
{
    // Accept the terms, close the welcome gift (back) and open the options.
    static readonly string[] TO_OPTION = { "press AppStart.ButtonAllCheck", "wait 4", "back", "press MenuCanvas.ButtonOption" };

    [Fact]
    public void OptionsSoundLanguageHelpAndSupport()
    {
        using (Play play = new Play())
        {
            // One run toggles both sounds, picks the first language item, opens help, then presses
            // support and restore. arr[0] is the language popup, arr[1] help, and arr[2] the
            // options after back.
            string sz = play.Run(TO_OPTION.Concat(new[] {
                "press PopupOption.ClickBGM", "press PopupOption.ClickFX",
                "press PopupOption.ClickLanguage", "show", "press ItemLanguage#0.Click", "press PopupLanguage.ClickBack",
                "press PopupOption.ClickHelp", "show", "back",
                "press PopupOption.ClickCS", "press PopupOption.ClickRestorePurchase", "show" }).ToArray());
            string[] arr = Play.Shows(sz);
            Assert.Contains("textLanguage [UITextFont] \"English\"", arr[0]);
            Assert.Contains("PopupHelp", arr[1]);
            Assert.Contains("[빨간 버블]", arr[1]);   // the texts are Korean now
            Assert.DoesNotContain("PopupHelp", arr[2]);   // back closed the top popup only
            Assert.Contains("PopupOption", arr[2]);
            // The support press shows up as a logged Application.OpenURL call, not as an opened
            // page.
            Assert.Contains("call Application.OpenURL http://cspartner.example/consult?gameCode=marineboy", arr[2]);
            // This is checked on the whole output, not on a show: the host reports a press on a
            // hidden button instead of performing it.
            Assert.Contains("ClickRestorePurchase not called: its button mButtonRestore is hidden", sz);   // restoring is for Apple stores only

            // One press each on ClickBGM and ClickFX leaves is_bgm and is_fx false in the saved
            // user record.
            var user = play.Saved("user_save.dat");
            Assert.False((bool)user["is_bgm"]);
            Assert.False((bool)user["is_fx"]);
        }
    }

    [Fact]
    public void CouponEmptyRefusedThenValidCodeRewards()
    {
        using (Play play = new Play())
        {
            // Pressing OK with nothing typed brings the error popup. Back closes it, and then the
            // typed code is submitted.
            string[] arr = Play.Shows(play.Run(TO_OPTION.Concat(new[] {
                "press PopupOption.ClickCoupon", "press PopupCoupon.ClickOK", "show", "back",
                "type WHALE2024", "press PopupCoupon.ClickOK", "show" }).ToArray()));
            Assert.Contains("PopupCouponError", arr[0]);
            // The refused attempt leaves gold at 3500.
            Assert.Contains("gold 3500", arr[0]);
            Assert.DoesNotContain("PopupCouponError", arr[1]);
            Assert.Contains("PopupCouponReward", arr[1]);
            Assert.Contains("textCount \"x500\"", arr[1]);
            // 3500 plus the coupon's 500 gives 4000.
            Assert.Contains("gold 4000", arr[1]);

            // a save made when the table held one coupon: the next code is still taken and kept
            play.Edit("coupon_save.dat", d => { d["szCoupon"] = new JsonArray("WHALE2024"); d["nInputCount"] = 1; });
            // A new run on the edited save reopens the options and types a second code.
            string sz = play.Run("wait 4", "press MenuCanvas.ButtonOption", "press PopupOption.ClickCoupon", "type BUBBLEFUN", "press PopupCoupon.ClickOK", "show");
            Assert.Contains("PopupCouponReward", Play.Shows(sz)[0]);
            // 4000 plus 300 for this code gives 4300, and the code is added at index 1, after the
            // one kept.
            Assert.Contains("gold 4300", Play.Shows(sz)[0]);
            Assert.Equal("BUBBLEFUN", (string)play.Saved("coupon_save.dat")["szCoupon"][1]);
        }
    }

    [Fact]
    public void SignInCloudSaveAndLoad()
    {
        using (Play play = new Play())
        {
            // arr[0] is after a load with nothing saved, arr[1] after sign-out, arr[2] after a
            // save, and arr[3] after a load that follows a coupon reward.
            string[] arr = Play.Shows(play.Run(TO_OPTION.Concat(new[] {
                "press PopupOption.ClickLoad", "press PopupYesNo.ClickYes", "show",
                "press PopupOption.ClickLogout", "show",
                "press PopupOption.ClickSave", "show", "press PopupCloudSave.ClickOK",
                "press PopupOption.ClickCoupon", "type WHALE2024", "press PopupCoupon.ClickOK", "back", "back", "back", "back",   // its four rewards
                "press PopupOption.ClickLoad", "press PopupYesNo.ClickYes", "show" }).ToArray()));
            Assert.Contains("Cloud load failed.", arr[0]);   // nothing saved yet
            Assert.Contains("mButtonLogout", arr[0]);         // but signed in on the way
            Assert.Contains("mButtonLogin", arr[1]);
            Assert.Contains("call PlayGames.SignOut", arr[1]);
            Assert.Contains("PopupCloudSave", arr[2]);
            Assert.Contains("call PlayGames.CommitUpdate cloud_save.dat", arr[2]);
            // Only the shape of the last-save time is checked (four-digit year, then two-digit
            // fields), since its value follows the clock.
            Assert.Matches("mTextLastSaveTime \\[UITextFont\\] \"\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\"", arr[2]);
            Assert.Contains("PopupCloudLoad", arr[3]);
            // The load reads the same file name that CommitUpdate wrote in arr[2].
            Assert.Contains("call PlayGames.ReadBinaryData cloud_save.dat", arr[3]);
            // The host keeps the cloud save as a file under savedgames/local_player in this run's
            // data folder.
            Assert.True(File.Exists(Path.Combine(play.szDataPath, "savedgames", "local_player", "cloud_save.dat")));
            Assert.Contains("gold 3500", arr[3]);   // the coupon's 500 gold, got after the save, is gone again
        }
    }

    [Fact]
    public void AchievementsRankingAndScoreReport()
    {
        using (Play play = new Play())
        {
            // Back closes the welcome gift before the two menu buttons are pressed. FIRST_PLAY
            // then clears stage 1, which gives the score report.
            string[] arr = Play.Shows(play.Run(Play.TO_MENU.Concat(new[] { "back",
                "press MenuCanvas.ButtonArchivement", "show", "press MenuCanvas.ButtonRanking", "show" })
                .Concat(Play.FIRST_PLAY).Concat(new[] { "show" }).ToArray()));
            // Opening achievements first runs authentication.
            Assert.Contains("call PlayGames.Authenticate", arr[0]);
            Assert.Contains("call PlayGames.ShowAchievementsUI", arr[0]);
            Assert.Contains("call PlayGames.ShowLeaderboardUI", arr[1]);
            Assert.Contains("PopupStageClear", arr[2]);
            // 515 is stage 1's score after FIRST_PLAY's single shot.
            Assert.Contains("call PlayGames.ReportScore LEADERBOARD_ID_PLACEHOLDER 515", arr[2]);
        }
    }

    [Fact]
    public void ShareMoreGamesAndRewardPopup()
    {
        using (Play play = new Play())
        {
            // The first run presses the share and more-games buttons, then runs FIRST_PLAY. The
            // second run starts on that save.
            string[] arr = Play.Shows(play.Run(Play.TO_MENU.Concat(new[] { "back",
                "press MenuCanvas.ButtonShare", "show", "press MenuCanvas.ButtonMoreGame", "show" })
                .Concat(Play.FIRST_PLAY).ToArray()));
            Assert.Contains("call Android.currentActivity.startActivity(createChooser)", arr[0]);
            Assert.Contains("call XsSdk.ShowMoreGamePopup", arr[1]);

            // In the second run, arr[0] is at start, arr[1] after pressing the reward button too
            // soon, and arr[2] after the more-games button, a wait and a second press.
            arr = Play.Shows(play.Run(Play.Cmds("wait 4", "show", "back", "press MenuCanvas.ButtonStart", Play.COLLECTION_TUTORIAL, "press StageCanvas.ButtonGift",
                "press PopupADReward.ButtonGetReward", "show", "press PopupADReward.ButtonMoreGame", "wait 3",
                "press PopupADReward.ButtonGetReward", "wait 3", "show")));
            Assert.Contains("call XsSdk.ShowMoreGamePopup", arr[0]);   // the time event on a later start
            Assert.Contains("PopupADReward", arr[1]);                   // too early: the reward button waits
            Assert.Contains("mIconPrefab [MoreGamePopupItem]", arr[1]);
            Assert.Contains("call XsSdk.ShowMoreGamePopup", arr[2]);
            Assert.DoesNotContain("PopupADReward", arr[2]);
            Assert.Contains("PopupGiftbox", arr[2]);

            // the review stage (DataMgr.REVIEW_STAGE) cleared: PopupReview opens, OK opens the market once
            play.Edit("stage_save.dat", d => { for (int i = 1; i < 14; i++) d["save_score"][i] = 1500; });
            arr = Play.Shows(play.Run("wait 4", "press MenuCanvas.ButtonStart", "wait 2", "press StageCanvas.ButtonNext",
                "press StageItem#4.ButtonClick", "wait 8", "touch 360 640", "release 360 640", "wait 14", "show",
                "press PopupReview.ClickOK", "show"));
            Assert.Contains("txtStage \"15\"", arr[0]);
            Assert.Contains("PopupReview", arr[0]);
            // The OK press shows up as a logged market URL call, and the review popup is gone
            // after it.
            Assert.Contains("call Application.OpenURL https://play.google.com/store/apps/details?id=", arr[1]);
            Assert.DoesNotContain("PopupReview", arr[1]);
        }
    }

    [Fact]
    public void BackKeyClosesPopupsThenExitAsks()
    {
        using (Play play = new Play())
        {
            // Four backs from the menu: the first closes the welcome gift, the second opens the
            // exit popup, the third closes it, and the fourth opens it again for its more-games
            // and yes buttons.
            string sz = play.Run(Play.TO_MENU.Concat(new[] { "back", "show", "back", "show", "back", "show",
                "back", "press PopupExit.ClickMoreGame", "show", "press PopupExit.ClickYes", "show" }).ToArray());
            string[] arr = Play.Shows(sz);
            Assert.DoesNotContain("PopupWelcomeGift", arr[0]);
            Assert.DoesNotContain("PopupExit", arr[0]);
            Assert.Contains("PopupExit", arr[1]);
            Assert.DoesNotContain("PopupExit", arr[2]);
            Assert.Contains("call Application.OpenURL https://play.google.com/store/apps/dev?id=", arr[3]);
            // The host echoes each command after "> " and prints the quit right after ClickYes.
            Assert.Contains("> press PopupExit.ClickYes\n(application quit)", sz);
            // Five shows were sent, so only four sections come back.
            Assert.Equal(4, arr.Length);   // quit: the last show did not run
        }
    }
}
