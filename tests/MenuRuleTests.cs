/*
 * Checks game rules in-process instead of through WhaleHost. The tests set the static save records
 * of QuestDaily and QuestMission directly, drive them with QuestComplet and read the values back.
 * One new-day scenario runs through Play, and one test parses a CSV string into Row structs.
 * RuleSave.Init runs before each test, so the game's statics write their saves into a temp folder
 * of this run. Collection("Engine") stops these tests from running in parallel with the other
 * classes in that collection, which share the same static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLVITIX;
using Xunit;

// The game's statics load once per process: their saves go to a folder of this test run.
static class RuleSave
{
    /// <summary>
    /// The static constructor runs once, on the first call to Init, so WHALE_DATA_PATH is set
    /// before any test touches the game's statics. The folder name carries a new GUID, so separate
    /// test processes do not share saves. The folder is removed when the process exits.
    /// </summary>
    static RuleSave()
    {
        string szPath = Path.Combine(Path.GetTempPath(), "whale-rules-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(szPath);
        Environment.SetEnvironmentVariable("WHALE_DATA_PATH", szPath);
        AppDomain.CurrentDomain.ProcessExit += (o, e) => Directory.Delete(szPath, true);
    }

    /// <summary>
    /// Empty: calling it only serves to trigger the static constructor above.
    /// </summary>
    public static void Init() { }
}

// The rules that the daily bonus, quests and ad rewards rest on: quest progress, the daily reset, the data tables' CSV.
[Collection("Engine")]
public class MenuRuleTests
{
    public MenuRuleTests()
    {
        RuleSave.Init();
    }

    [Fact]
    public void QuestCompletCountsTheMatchingQuestUpToItsTarget()
    {
        // daily: 0 = CLEAR_STAGE x3, 5 = BUBBLE_ACCRUE1 x50, 13 = USE_SKILL4 x3
        QuestDaily.SAVE_DATA.idx = new[] { 0, 5, 13 };
        // The save arrays are static and shared by all tests in the process, so each field is set
        // afresh here instead of relying on what an earlier test left.
        QuestDaily.SAVE_DATA.value = new[] { 0, 0, 0 };
        QuestDaily.SAVE_DATA.complete = new bool[3];
        // Cleared so the toast count below holds only this test's toasts.
        QuestToastUpdater.listText.Clear();
        for (int i = 0; i < 4; i++)
            QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.CLEAR_STAGE);
        QuestDaily.QuestComplet(QuestDaily.DAILY_TYPE.BUBBLE_ACCRUE1);
        // Worked: four CLEAR_STAGE calls leave quest 0 at its target of 3, not 4. One
        // BUBBLE_ACCRUE1 call gives 1 of 50. USE_SKILL4 got no call and stays 0.
        Assert.Equal(new[] { 3, 1, 0 }, QuestDaily.SAVE_DATA.value);
        Assert.Single(QuestToastUpdater.listText);   // one toast, when the first one completed

        // mission 0 = CLEAR_STAGE x1; other kinds of play don't count for it
        QuestMission.SAVE_DATA.idx = 0;
        QuestMission.SAVE_DATA.value = 0;
        QuestMission.QuestComplet(QuestMission.MISSION_TYPE.USE_ITEM1);
        Assert.Equal(0, QuestMission.SAVE_DATA.value);
        // USE_ITEM1 left the value at 0. Two CLEAR_STAGE calls against a target of 1 stop at 1 and
        // add the second toast.
        QuestMission.QuestComplet(QuestMission.MISSION_TYPE.CLEAR_STAGE);
        QuestMission.QuestComplet(QuestMission.MISSION_TYPE.CLEAR_STAGE);
        Assert.Equal(1, QuestMission.SAVE_DATA.value);
        Assert.Equal(2, QuestToastUpdater.listText.Count);
    }

    [Fact]
    public void NewDayAdvancesBonusAndResetsQuestsAndAds()
    {
        using (Play play = new Play())
        {
            play.Run(Play.TO_MENU);
            long lYesterday = DateTime.Now.AddDays(-1).Ticks;
            MenuJobTests.ClearStage1(play);
            // A login_time one day back makes the next run see a new day, and nGiftDay 2 makes the
            // bonus it gives the day-3 one.
            play.Edit("user_save.dat", d => { d["login_time"] = lYesterday; d["nGiftDay"] = 2; });
            // The quest values and one completed flag are made non-zero, so a reset to three fresh
            // quests can be told apart from an untouched save.
            play.Edit("questdaily_save.dat", d => { d["quest_time"] = lYesterday; d["value"] = new System.Text.Json.Nodes.JsonArray(9, 99, 9); d["complete"][0] = true; });
            // Likewise three ads watched yesterday, so the free-coin popup has to show the count
            // reset.
            play.Edit("dailyads_save.dat", d => { d["daily_time"] = lYesterday; d["currentAds"] = 3; });

            // Shows cuts the output at each "show": arr[0] is the start with the daily bonus,
            // arr[1] the quest popup and arr[2] the free-coin popup. Each "back" closes the popup
            // before the next button is pressed.
            string[] arr = Play.Shows(play.Run("wait 3", "show", "back", "press MenuCanvas.ButtonQuest", "show", "back",
                "press MenuCanvas.ButtonFreeCoin", "show"));
            Assert.Contains("PopupDailyBonus", arr[0]);
            Assert.Contains("gold 4500", arr[0]);   // day 3: 1000
            Assert.DoesNotContain("objComplet", arr[1]);
            // Split yields one more piece than there are matches, so subtracting 1 counts the "0/"
            // progress texts.
            Assert.Equal(3, arr[1].Split("textValue \"0/").Length - 1);   // three new daily quests, none begun
            Assert.DoesNotContain("objCheck", arr[2]);   // no ad watched today
            Assert.Contains("objButtonOn", arr[2]);

            // Only user_save is edited this time, so this run checks the bonus day alone.
            play.Edit("user_save.dat", d => { d["login_time"] = lYesterday; d["nGiftDay"] = 7; });
            string szOut = play.Run("wait 3", "show");
            Assert.Contains("gold 5000", szOut);   // after day 7, day 1 again: 500
        }
    }

    /// <summary>
    /// Target type for the CSV test. Its field names match the header columns, and TYPE is an enum
    /// that the reader fills from text.
    /// </summary>
    public struct Row
    {
        public int ID;
        public QuestDaily.DAILY_TYPE TYPE;
        public string PRICE;
        public string NAME;
    }

    [Fact]
    public void CsvReaderSkipsHeaderAndKeepsQuotedCommas()
    {
        // The input mixes \r\n and \n line ends. It holds a blank line, a quoted field with a
        // comma and a quoted field with doubled quotes. Dropping the header and the blank line
        // leaves two rows.
        string szCsv = "ID,TYPE,PRICE,NAME\r\n1,open_box,\"₩1,200\",Box\r\n\r\n2,USE_SKILL2,$0.99,\"Say \"\"hi\"\" now\"\n";
        List<Row> list = CSVReader.MakeList<Row>(szCsv, 1);
        Assert.Equal(2, list.Count);
        Assert.Equal(1, list[0].ID);
        // The lowercase "open_box" still parses to OPEN_BOX, so the enum match ignores case.
        Assert.Equal(QuestDaily.DAILY_TYPE.OPEN_BOX, list[0].TYPE);
        Assert.Equal("₩1,200", list[0].PRICE);
        Assert.Equal("Box", list[0].NAME);
        Assert.Equal(QuestDaily.DAILY_TYPE.USE_SKILL2, list[1].TYPE);
        Assert.Equal("Say \"hi\" now", list[1].NAME);
    }
}
