/*
 * Tests of the menu features, driven through Play, which feeds the start program text commands and
 * returns what it printed. Play.Shows splits that output into one entry per "show", and the
 * asserts look in it for popup names, texts, gold and logged calls. Each test owns one Play in a
 * using block, and later runs on that Play continue from the same save. Between runs, play.Edit
 * changes a save file to reach a state such as stage 1 cleared. Purchases made through play.Run
 * answer unpaid; RunPaid repeats a flow in-process with one command answering paid, swapping the
 * process's saves and data path in and putting them back afterwards.
 */
using System;
using System.Linq;
using System.Text;
using SOLVITIX;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Through the start program: welcome gift, daily bonus, quests, shop, no ads, ads rewards, welcome pack.
// A paid purchase runs in-process, so these run one at a time with the in-process tests.
[Collection("Engine")]
public class MenuJobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this setup runs before every test.
    /// </summary>
    public MenuJobTests()
    {
        RuleSave.Init();
    }

    /// <summary>
    /// A nonzero first entry of save_score counts as stage 1 cleared. The gold asserts in
    /// DailyBonusOncePerDayAfterFirstClear and WelcomePackAfterFirstClear rely on this edit adding
    /// no gold of its own.
    /// </summary>
    internal static void ClearStage1(Play play)
    {
        play.Edit("stage_save.dat", d => d["save_score"][0] = 1500);
    }

    // Plays on from play's save in-process, where the test's own call makes billing answer paid for the command szPaid
    // only. The game holds its saves in statics, loaded once a process: they are loaded from play's folder as its next
    // start would, and the in-process tests' put back after. What each "show" printed.
    static string[] RunPaid(Play play, string szPaid, params string[] arrCommands)
    {
        // The variable may be unset and so null; passing null back later removes it again.
        string szKeptPath = Environment.GetEnvironmentVariable("WHALE_DATA_PATH");
        // Snapshots the in-process tests' save statics before they are replaced, so the finally
        // block can restore them even if a command throws.
        string szKeptSaves = SaveDataMgr.SaveDataToCloudData();
        StringBuilder sb = new StringBuilder();
        try
        {
            // Must come before the Load calls below, so that they read play's folder rather than
            // the default one.
            Environment.SetEnvironmentVariable("WHALE_DATA_PATH", play.szDataPath);
            // Clears objects left by an earlier in-process test before the session starts.
            Engine.Reset();
            User.Load(); Item.Load(); Stage.Load(); Costume.Load(); QuestDaily.Load(); QuestMission.Load(); Achievement.Load(); Coupon.Load(); DailyAds.Load();
            HostSession session = new HostSession();
            sb.Append(session.Start());
            foreach (string szCommand in arrCommands)
            {
                // Set before every command, so only a command equal to szPaid buys as paid. A
                // command repeated in the list is paid each time it appears.
                FakeStore.bTestPaid = szCommand == szPaid;
                sb.Append("> " + szCommand + "\n").Append(session.Run(szCommand));
            }
            // Leaves no objects from this session behind for the next in-process test.
            Engine.Reset();
        }
        finally
        {
            // Cleared here too, so that a command that throws cannot leave billing answering paid
            // for later tests.
            FakeStore.bTestPaid = false;
            Environment.SetEnvironmentVariable("WHALE_DATA_PATH", szKeptPath);
            SaveDataMgr.CloudDataToSaveData(szKeptSaves);
        }
        // The text holds the session's start output, then each command echoed after "> " with its
        // own output, which is what Play.Shows splits.
        return Play.Shows(sb.ToString());
    }

    [Fact]
    public void WelcomeGiftOnFirstMenuVisitOnly()
    {
        using (Play play = new Play())
        {
            // arr[0] is the first show on reaching the menu, and arr[1] is the show after "back".
            string[] arr = Play.Shows(play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "show", "back", "show"));
            Assert.Contains("PopupWelcomeGift", arr[0]);
            Assert.Contains("gold 3500", arr[0]);   // 500 to start with + 3000 from the gift
            Assert.DoesNotContain("PopupWelcomeGift", arr[1]);

            // A second run on the same play, continuing its save: the gift is not given twice and
            // the gold is unchanged.
            string szNext = play.Run("wait 3", "show");
            Assert.DoesNotContain("PopupWelcomeGift", szNext);
            Assert.Contains("gold 3500", szNext);
        }
    }

    [Fact]
    public void DailyBonusOncePerDayAfterFirstClear()
    {
        using (Play play = new Play())
        {
            string szFirst = play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "show");
            Assert.DoesNotContain("PopupDailyBonus", szFirst);   // no stage cleared yet: the welcome gift instead

            ClearStage1(play);
            string szDay1 = play.Run("wait 3", "show");
            Assert.Contains("PopupDailyBonus", szDay1);
            // The day's bonus is 500 gold, so 3500 becomes 4000.
            Assert.Contains("textCount0 \"x500\"", szDay1);
            Assert.Contains("gold 4000", szDay1);

            string szAgain = play.Run("wait 3", "show");   // the same day: nothing more
            Assert.DoesNotContain("PopupDailyBonus", szAgain);
            Assert.Contains("gold 4000", szAgain);
        }
    }

    [Fact]
    public void QuestClaimedOnlyWhenComplete()
    {
        using (Play play = new Play())
        {
            string sz = play.Run(Play.Cmds(Play.TO_MENU, "back", "press MenuCanvas.ButtonQuest",
                "press PopupQuest.ButtonMission", "press ItemQuestMission.ButtonGet", "show", "back", Play.FIRST_PLAY,
                "press PopupStageClear.ButtonQuest", "press PopupQuest.ButtonMission", "press ItemQuestMission.ButtonGet", "show"));
            string[] arr = Play.Shows(sz);
            Assert.Contains("\"Clear 1 stage\"", arr[0]);
            Assert.Contains("textValue \"0/1\"", arr[0]);
            // Splitting on "> show" and keeping part 0 limits the check to output before the first
            // show, where the mission is not yet complete.
            Assert.Contains("ItemQuestMission.ButtonGet not called: its button imgButtonGet is switched off", sz.Split("> show")[0]);   // not complete
            Assert.DoesNotContain("PopupQuestReward", arr[0]);
            Assert.Contains("gold 3500", arr[0]);
            Assert.Contains("PopupQuestReward", arr[1]);          // stage 1 cleared by play completes the mission
            Assert.Contains("textCount \"x50\"", arr[1]);
            Assert.Contains("gold 3580", arr[1]);                 // + 30 for the stage, + 50 for the mission
            Assert.Contains("call Analytics.CustomEvent MISSION_COMPLETE IDX=0", arr[1]);
            Assert.Contains("\"Pop 30 red bubbles\"", arr[1]);   // the next mission

            // Raises daily quest 0's progress to 99 in the save, so the next run finds it
            // complete.
            play.Edit("questdaily_save.dat", d => d["value"][0] = 99);
            sz = play.Run("wait 3", "show", "back", "press MenuCanvas.ButtonQuest", "press PopupQuest.ButtonDaily",
                "press ItemQuestDaily#0.ButtonGet", "show", "back", "press ItemQuestDaily#0.ButtonGet", "show");
            arr = Play.Shows(sz);
            Assert.Contains("objQuestNew", arr[0]);
            Assert.Contains("objComplet", arr[1]);
            Assert.Contains("call Analytics.CustomEvent DAILY_COMPLETE", arr[1]);
            // Checked over all the output: the second press, after claiming, is refused.
            Assert.Contains("ItemQuestDaily.ButtonGet not called: its button imgButtonGet is switched off", sz);   // claimed once only
            Assert.DoesNotContain("PopupQuestReward", arr[2]);
        }
    }

    [Fact]
    public void ShopSellsThroughBillingAndAds()
    {
        using (Play play = new Play())
        {
            // ItemShopCoin#1 buys coin2 and ItemShopItem#2 buys item3, as the asserts below
            // expect. Every purchase in this run answers unpaid.
            string[] arr = Play.Shows(play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "back", "press MenuCanvas.ButtonShop", "show",
                "press ItemShopCoin#1.ClickBuy", "press PopupShop.ButtonItem", "press ItemShopItem#2.ClickBuy",
                "press ItemShopPackage.ClickBuy", "press PopupShop.ButtonPack2", "show",
                "press PopupShop.ButtonCoinFree", "press PopupShop.ButtonItemFree", "show", "back", "press UpdaterGold.ButtonShop", "show"));
            Assert.Contains("textCount \"x500\"", arr[0]);
            Assert.Contains("textCount \"x20000\"", arr[0]);
            Assert.Contains("textPriceNoads \"$2.99\"", arr[0]);
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.coin2 unpaid", arr[1]);
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.item3 unpaid", arr[1]);
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.package unpaid", arr[1]);
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.seasonal unpaid", arr[1]);
            Assert.Contains("gold 3500", arr[1]);   // unpaid: nothing given
            Assert.Contains("call Ads.Rewarded.Show", arr[2]);
            // The two free buttons pressed before this show bring 3500 to 3550.
            Assert.Contains("gold 3550", arr[2]);
            Assert.Contains("PopupShop", arr[3]);

            // Continues from the 3550 gold left by the run above; one coin2 purchase answering
            // paid gives the 1600 that makes 5150.
            arr = RunPaid(play, "press ItemShopCoin#1.ClickBuy", "wait 3", "press MenuCanvas.ButtonShop", "press ItemShopCoin#1.ClickBuy", "show");
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.coin2 paid", arr[0]);
            Assert.Contains("gold 5150", arr[0]);   // + 1600
        }
    }

    [Fact]
    public void NoAdsPurchaseKeepsBannersUntilPaid()
    {
        using (Play play = new Play())
        {
            string szOut = play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "back", "press MenuCanvas.ButtonNoAds", "back", "show");
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.noads unpaid", szOut);
            // Before paying, the banner is still loaded.
            Assert.Contains("call Ads.Banner.Load Center", szOut);   // the exit popup's banner: still shown

            string[] arr = RunPaid(play, "press MenuCanvas.ButtonNoAds", "wait 3", "press MenuCanvas.ButtonNoAds", "show");
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.noads paid", arr[0]);
            // The flag is read from play's save file, which the paid run wrote.
            Assert.True((bool)play.Saved("user_save.dat")["is_noads"]);

            // A plain run again, continuing from the save where is_noads is set, so no banner call
            // is logged.
            szOut = play.Run("wait 3", "back", "show");
            Assert.Contains("PopupExit", szOut);
            Assert.DoesNotContain("call Ads.Banner", szOut);
        }
    }

    [Fact]
    public void AdRewardsOneAtATimeWithAWait()
    {
        using (Play play = new Play())
        {
            string sz = play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "back", "show", "press MenuCanvas.ButtonFreeCoin",
                "press ItemADS#0.ButtonADSClick", "wait 1", "show", "back", "press ItemADS#1.ButtonADSClick", "show");
            string[] arr = Play.Shows(sz);
            Assert.Contains("objFreeNew", arr[0]);
            Assert.Contains("call Ads.Rewarded.Show", arr[1]);
            Assert.Contains("call Analytics.CustomEvent ADS_FREE_REWARD IDX=0", arr[1]);
            Assert.Contains("PopupQuestReward", arr[1]);
            Assert.Contains("gold 3530", arr[1]);
            Assert.Contains("objCheck", arr[1]);
            // The pattern accepts a countdown from 0:00 to 1:59, one minute digit then two second
            // digits.
            Assert.Matches("textTime \"[01]:[0-5][0-9]\"", arr[1]);   // the next one waits
            Assert.DoesNotContain("objFreeNew", arr[1]);
            // The refused press happens during the wait, so gold in arr[2] stays at 3530 (3500 +
            // 30 from the first ad).
            Assert.Contains("ItemADS.ButtonADSClick not called: its button objButtonOn is hidden", sz);   // during the wait
            Assert.Contains("gold 3530", arr[2]);
        }
    }

    [Fact]
    public void WelcomePackAfterFirstClear()
    {
        using (Play play = new Play())
        {
            string szFirst = play.Run(Play.TO_MENU[0], Play.TO_MENU[1], "show", "back", "press MenuCanvas.ButtonWelcomePack");
            Assert.DoesNotContain("objWelcomePack", Play.Shows(szFirst)[0]);
            // The hidden button makes the press be refused, not run.
            Assert.Contains("ButtonWelcomePack not called: its button objWelcomePack is hidden", szFirst);   // not before stage 1 is cleared

            ClearStage1(play);
            string[] arr = Play.Shows(play.Run("wait 3", "back", "show", "press MenuCanvas.ButtonWelcomePack",
                "press PopupWelcomeShop.ButtonPurchasePack", "show"));
            Assert.Contains("objWelcomePack", arr[0]);
            Assert.Contains("textPrice \"$0.99\"", arr[1]);
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.welcomepack unpaid", arr[1]);
            Assert.Contains("PopupWelcomeShop", arr[1]);   // unpaid: it stays open, the pack still on offer
            Assert.Contains("objWelcomePack", arr[1]);
            Assert.Contains("gold 4000", arr[1]);

            arr = RunPaid(play, "press PopupWelcomeShop.ButtonPurchasePack", "wait 3", "press MenuCanvas.ButtonWelcomePack",
                "press PopupWelcomeShop.ButtonPurchasePack", "show");
            Assert.Contains("call IAP.InitiatePurchase kr.co.dalnotix.whaleshooter.welcomepack paid", arr[0]);
            Assert.DoesNotContain("PopupWelcomeShop", arr[0]);
            Assert.DoesNotContain("objWelcomePack", arr[0]);   // bought: no longer on offer
            Assert.Contains("gold 4500", arr[0]);              // + 500, and 3 of each item to the 6 held
            // Skip(1).Take(3) picks entries 1 to 3 of the item counts.
            Assert.Equal(new[] { 9, 9, 9 }, play.Saved("item_save.dat")["cnt"].AsArray().Skip(1).Take(3).Select(n => (int)n));
        }
    }
}
