/*
 * Most tests start from Cleared, which runs a first session through stage 1 and hands back the
 * Play, so later runs go on from that save. TO_STAGES then reopens the game, closes the daily
 * bonus and opens the stage map, whose show becomes arr[0]. The asserts read popup names, texts,
 * gold and shots from each show. The spreadsheet test instead points WHALE_SHEETS at a local
 * folder through dicEnv and checks the download callbacks.
 */
using System.IO;
using System.Linq;
using Xunit;

// Stage select, collection and gift box, and the spreadsheet download.
public class StageJobTests
{
    // A new player clears stage 1, then starts again: the menu (back closes the daily bonus) and the stage select.
    static Play Cleared(out string szFirst)
    {
        // The caller owns the returned Play; disposing it deletes its save folder.
        Play play = new Play();
        szFirst = play.Run(Play.TO_MENU.Concat(new[] { "back" }).Concat(Play.FIRST_PLAY).Concat(new[] { "show" }).ToArray());
        return play;
    }

    /// <summary>
    /// The "show" at the end becomes arr[0] in each test that uses this.
    /// </summary>
    static readonly string[] TO_STAGES = { "wait 4", "back", "press MenuCanvas.ButtonStart", "wait 1", "show" };

    [Fact]
    public void ChooseStageLockedOnesStayShut()
    {
        using (Play play = Cleared(out string szFirst))
        {
            Assert.Contains("txtStage \"1\"", szFirst);
            Assert.Contains("PopupStageClear", szFirst);

            // arr[1] is after Next, arr[2] after Close, arr[3] after pressing item #2, arr[4] 0.3
            // s into pressing item #1, and arr[5] five seconds later, in the stage.
            string[] arr = Play.Shows(play.Run(Play.Cmds(TO_STAGES, Play.COLLECTION_TUTORIAL,
                "press StageCanvas.ButtonNext", "wait 1", "show", "press StageCanvas.ButtonClose", "show",
                "press MenuCanvas.ButtonStart", "press StageItem#2.ButtonClick", "wait 2", "show",
                "press StageItem#1.ButtonClick", "wait 0.3", "show", "wait 5", "show")));
            Assert.Contains("StageCanvas", arr[0]);
            Assert.Contains("textChapter \"CHAPTER 1\"", arr[0]);
            Assert.Contains("textClearPercent \"10% CLEAR\"", arr[0]);   // stage 1: 515 points, three stars of 30
            Assert.DoesNotContain("CHAPTER 3", arr[0]);
            Assert.Contains("textChapter \"CHAPTER 3\"", arr[1]);
            Assert.DoesNotContain("StageCanvas", arr[2]);
            Assert.Contains("StageCanvas", arr[3]);                       // stage 3 is locked
            Assert.DoesNotContain("Loading", arr[3]);
            Assert.Contains("Loading [LoadingCanvas]", arr[4]);
            // StageItem#1 opened stage 2 and #2 was stage 3, so item numbers count from 0.
            Assert.Contains("txtStage \"2\"", arr[5]);
            Assert.Contains("shots 4", arr[5]);
        }
    }

    [Fact]
    public void CollectionBuyWithGoldAndWearCostume()
    {
        using (Play play = Cleared(out _))
        {
            // arr[0] is the map's tutorial popup, arr[1] the collection it opens, arr[2] after the
            // first buy, arr[3] after three more buys, and arr[4] stage 2 with the costume worn.
            string[] arr = Play.Shows(play.Run(TO_STAGES.Concat(new[] {
                "press PopupCollectionTutorial.ClickOK", "show", "wait 6", "press PopupCollection.ButtonBuy", "wait 6", "show",
                "press PopupCollection.ButtonNext", "press PopupCollection.ButtonBuy", "wait 6",
                "press PopupCollection.ButtonNext", "press PopupCollection.ButtonBuy", "wait 6",
                "press PopupCollection.ButtonNext", "press PopupCollection.ButtonBuy", "show", "back",
                "press PopupCollection.ButtonPrev", "press PopupCollection.ButtonPrev", "press PopupCollection.ButtonPrev",
                "press PopupCollection.ButtonUse", "back", "press StageItem#1.ButtonClick", "wait 5", "show" }).ToArray()));
            Assert.Contains("PopupCollectionTutorial", arr[0]);
            Assert.Contains("textfontName [UITextFont] \"Pirate Whale\"", arr[1]);
            Assert.Contains("textPrice \"700\"", arr[1]);              // 7 pieces missing, 100 each
            Assert.Contains("gold 4030", arr[1]);
            Assert.Contains("objButtonUse", arr[2]);
            // 4030 minus the 700 price gives 3330, and finishing costume 1 logs the analytics
            // event.
            Assert.Contains("gold 3330", arr[2]);
            Assert.Contains("call Analytics.CustomEvent COSTUME_COMPLETE IDX=1", arr[2]);
            Assert.Contains("PopupShop", arr[3]);                       // 930 gold is too little for the fourth
            // 3330 less 930 is the 2400 spent on the buys after the first.
            Assert.Contains("gold 930", arr[3]);
            Assert.Contains("textCollectionCount \"4/10\"", arr[3]);
            Assert.Contains("txtStage \"2\"", arr[4]);
            Assert.Contains("shots 6", arr[4]);                         // the pirate costume: 2 more shots
        }
    }

    [Fact]
    public void TimeGiftBoxOnceThenTimerRuns()
    {
        using (Play play = Cleared(out _))
        {
            // The gift button opens the ad popup. After a 3.2 s wait its reward button works,
            // which gives arr[1] the gift box.
            string[] arr = Play.Shows(play.Run(Play.Cmds(TO_STAGES, Play.COLLECTION_TUTORIAL,
                "press StageCanvas.ButtonGift", "wait 3.2", "press PopupADReward.ButtonGetReward", "wait 3", "show",
                "press PopupGiftbox.ClickAds", "wait 3", "show", "back", "press StageCanvas.ButtonGift", "wait 1", "show")));
            Assert.Contains("objGiftBoxReady", arr[0]);
            Assert.Contains("PopupGiftbox", arr[1]);
            Assert.Contains("textCount \"x", arr[1]);
            Assert.Contains("call Analytics.CustomEvent TIME_BOX_OPEN OPEN=1", arr[1]);
            Assert.Matches("textGiftTime \"29:\\d\\d\"", arr[1]);   // the 30-minute wait started
            Assert.Contains("call Ads.Rewarded.Show", arr[2]);
            Assert.Contains("PopupGiftbox", arr[2]);                   // the gift again, for the ad
            // On the second gift press the box is not ready, so neither popup opens.
            Assert.DoesNotContain("PopupADReward", arr[3]);            // not ready: the timer runs
            Assert.DoesNotContain("PopupGiftbox", arr[3]);
        }
    }

    [Fact]
    public void SpreadsheetDownloadAndError()
    {
        using (Play play = new Play())
        {
            // The host serves sheet files from the folder named in WHALE_SHEETS; abc_0.csv answers
            // key abc with sheet 0.
            string szSheets = Path.Combine(play.szDataPath, "sheets");
            Directory.CreateDirectory(szSheets);
            File.WriteAllText(Path.Combine(szSheets, "abc_0.csv"), "ID,NAME\n1,Whale\n");
            play.dicEnv["WHALE_SHEETS"] = szSheets;

            // Download passes the text to _onResult, and DownloadFile writes it to names.csv in
            // the data folder. Sheet 9 has no file, so it gives _onError with a 404.
            string sz = play.Run("press SOLVITIX.GoogleSpreadSheets.Download abc 0",
                "press SOLVITIX.GoogleSpreadSheets.DownloadFile abc 0 names.csv", "press SOLVITIX.GoogleSpreadSheets.Download abc 9");
            Assert.Contains("callback _onResult ID,NAME\n1,Whale", sz);
            Assert.Contains("1,Whale", File.ReadAllText(Path.Combine(play.szDataPath, "names.csv")));
            Assert.Contains("callback _onError HTTP/1.1 404 Not Found", sz);
        }
    }
}
