using System;
using System.IO;
using System.Linq;
using SOLVITIX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game's statics are one per process: the in-process tests run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

// The rules that playing a stage, special bubbles and the stage clear rest on, in the game scene run in-process: grid matching and dropping,
// plus/minus and blackhole bubbles, stars at clear.
[Collection("Engine")]
public class GameRuleTests
{
    const string TOP = "Blue Blue Blue Blue Blue Blue Blue Blue Blue Blue\n";   // row 0, hung on the ceiling

    public GameRuleTests()
    {
        // xUnit makes a new instance per test, so this runs before each test.
        RuleSave.Init();
    }

    // The Game scene at stage 3 (no tutorial), its board replaced by these rows (LevelData format).
    static void Board(string szRows)
    {
        // The engine is one per process: each board starts from a reset, with the scenes
        // registered again.
        Engine.Reset();
        Scenes.Register();
        // Set before the load, which is only queued and runs at the next step that Engine.Run
        // takes.
        PlayerPrefs.SetInt("OpenLevel", 3);
        SceneManager.LoadScene("Game");
        Engine.Run(1f);
        // The stage's own bubbles are destroyed so only the parsed rows stay on the grid.
        foreach (Bubble bubble in BubbleManager.listGrid.Where(b => b != null).ToList())
            UnityEngine.Object.DestroyImmediate(bubble.gameObject);
        LevelData.Parse(szRows);
        BubbleManager.Instance.Init();
        PlayerManager.Instance.CheckRescueCount(true);   // no babies: cleared when the board is empty
        Assert.Equal(GameManager.GameState.Ready, GameManager.GetGameState());
    }

    // Load a bubble of this type, aim at (x, y), release, and let the turn end.
    static void Shoot(BubbleType eType, float x, float y)
    {
        // The loaded bubble gets the type the test needs, whatever the catapult drew.
        Catapult.Instance.GetCatapultBubble().SetBubbleType(eType);
        Input.Press(new Vector2(x, y));
        // One step between press and release, so the two come in different frames.
        Engine.Step();
        Input.Release(new Vector2(x, y));
        Engine.Run(3f);
        Assert.Empty(Engine.Errors);
    }

    static string Cell(int nRow, int nCol)
    {
        // The grid is row-major: (nRow, nCol) sits at nRow * nMaxCol + nCol.
        Bubble bubble = BubbleManager.listGrid[nRow * BubbleManager.nMaxCol + nCol];
        return bubble == null ? "." : bubble.GetBubbleType().ToString();
    }

    static int Shots()
    {
        return PlayerManager.Instance.GetShootCount();
    }

    static int Score()
    {
        return ScoreManager.Instance.GetCurrentScore();
    }

    [Fact]
    public void ThreeOfAColourPopTwoStay()
    {
        Board(TOP + "Red Red . . . . . Yellow .");
        Shoot(BubbleType.Red, 180, 979);           // snaps below the two reds: three pop
        Assert.Equal(".", Cell(1, 0));
        Assert.Equal(".", Cell(1, 1));
        Assert.Equal(".", Cell(2, 2));
        Assert.Equal(3 * GlobalData.nBubblePopScore, Score());
        Shoot(BubbleType.Yellow, 576, 979);        // snaps below the one yellow: two stay
        Assert.Equal("Yellow", Cell(1, 7));
        Assert.Equal("Yellow", Cell(2, 8));
        // The score is unchanged: two yellows do not pop.
        Assert.Equal(3 * GlobalData.nBubblePopScore, Score());
        // 20 at the start, minus two shots.
        Assert.Equal(18, Shots());
        Assert.Equal("Blue", Cell(0, 0));
    }

    [Fact]
    public void WhatHangsOnPoppedBubblesDropsWhatAnAnchorHoldsStays()
    {
        // The green hangs only on the reds. The anchor and the yellow below it touch no row above.
        Board(TOP + "Red Red . . . . . . .\nGreen . . . . . . . . .\n. . . . . . . . Anchor\n. . . . . . . . Yellow .");
        Shoot(BubbleType.Red, 180, 979);
        Assert.Equal(".", Cell(2, 0));                                       // hung only on the reds
        // One drop (the green) on top of three pops.
        Assert.Equal(3 * GlobalData.nBubblePopScore + GlobalData.nBubbleDropScore, Score());
        Assert.Equal("Anchor", Cell(3, 8));                                  // not on the ceiling, but anchored
        Assert.Equal("Yellow", Cell(4, 8));
        Assert.Equal(Enumerable.Repeat("Blue", 10), Enumerable.Range(0, 10).Select(c => Cell(0, c)));
    }

    [Fact]
    public void PoppedPlusAddsThreeShotsMinusTakesThree()
    {
        Board(TOP + "PlusRed Red . . . . . MinusYellow Yellow");
        Shoot(BubbleType.Red, 180, 979);
        Assert.Equal(".", Cell(1, 0));
        Assert.Equal(20 - 1 + 3, Shots());
        Shoot(BubbleType.Yellow, 576, 979);
        Assert.Equal(".", Cell(1, 7));
        Assert.Equal(22 - 1 - 3, Shots());
    }

    [Fact]
    public void BlackholeSwallowsAShotPerLevelThenIsGone()
    {
        Board(TOP + ". . . . Blackhole3 . . . .");
        string[] arrLevels = { "Blackhole2", "Blackhole1", "." };
        for (int i = 0; i < 3; i++)
        {
            Shoot(BubbleType.Red, 360, 800);
            Assert.Equal(arrLevels[i], Cell(1, 4));
            // Each swallowed shot is spent: 19, 18, 17. Nothing sticks below the blackhole.
            Assert.Equal(19 - i, Shots());
            Assert.Equal(".", Cell(2, 4));
            Assert.Equal(".", Cell(2, 5));
        }
        Shoot(BubbleType.Red, 360, 800);                                     // now the shot sticks
        Assert.Equal("Red", Cell(1, 4));
    }

    [Fact]
    public void StarsGoByTheStageScoresAndOnlyABetterScoreIsSaved()
    {
        Board(TOP);
        Stage.SetScore(1, 0);
        User.GOLD = 0;
        // stage 1: one star from 300, two from 400, three from 500; the first clear pays 30 gold
        int[][] arrCases = { new[] { 450, 2, 450, 30 }, new[] { 350, 1, 450, 30 }, new[] { 520, 3, 520, 30 } };
        foreach (int[] arr in arrCases)
        {
            PopupStageClear popup = Popup.Make<PopupStageClear>("PopupStageClear");
            popup.Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), 1, arr[0], null, null, null);
            Engine.Run(5f);
            for (int i = 0; i < 3; i++)
                Assert.Equal(i < arr[1], popup.transform.Find("mSuccessStars" + i).gameObject.activeSelf);
            Assert.Equal(arr[2], Stage.GetScore(1));
            Assert.Equal(arr[3], User.GOLD);
            UnityEngine.Object.DestroyImmediate(popup.gameObject);
        }
        // The stars follow the best saved score, 520.
        Assert.Equal(3, Stage.GetStar(1));
    }

    [Fact]
    public void AResultBoxOpensOnlyWhenTheGaugePassesItsMark()
    {
        // 0 + 5 = 5 stays under the mark of 10; 9 + 5 = 14 passes it.
        foreach (int nStart in new[] { 0, 9 })   // the first box opens at 10
        {
            Board(TOP);
            User.SAVE_DATA.nResultBoxGage = nStart;
            Stage.SAVE_DATA.save_score[0] = 0;              // a first clear: the whole gauge counts
            PlayerManager.Instance.AddResultBoxGage(5);   // five bubbles dropped this stage
            Popup.Make<PopupStageClear>("PopupStageClear").Show(GlobalData.canvasGameUI.GetComponent<RectTransform>(), 1, 600, null, null, null);
            Engine.Run(6f);
            Assert.Equal(nStart + 5, User.SAVE_DATA.nResultBoxGage);
            Assert.Equal(nStart == 9, UnityEngine.Object.FindObjectOfType<PopupResultbox>() != null);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AShotThroughAJellyfishAddsShots()
    {
        Board(TOP);
        int nShots = Shots();
        GameObject objJellyfish = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Character_new/cha_shrimp"), GlobalData.objJellyfishUI.transform);
        objJellyfish.GetComponent<Jellyfish>().InitJellyfish(true);
        Engine.Run(2.45f);                                  // it swims to the middle of the screen
        Shoot(BubbleType.Red, 360, 1000);                   // straight up, through it
        Assert.True(objJellyfish == null);
        Assert.InRange(Shots(), nShots, nShots + 2);        // one shot spent, 1 to 3 given
    }

    [Fact]
    public void ASkillHoldsTheTurnJustWhileItsEffectsPlay()
    {
        foreach (int nCode in new[] { 10101, 11111 })                      // the eel-spear's many effects, the whale's none
        {
            Board(TOP + "Red Red Red Red Red Red Red Red Red");
            SkillProcess.StartSkillProcess(nCode, 1, 4);
            Assert.Equal(nCode == 10101, SkillProcess.Instance.GetSkillCount() > 0);
            int nMin = 0;
            // nMin starts at 0, so this only catches a count that went below zero.
            for (int i = 0; i < 300; i++)
            {
                Engine.Step();
                nMin = Math.Min(nMin, SkillProcess.Instance.GetSkillCount());
            }
            Assert.Equal(0, nMin);
            Assert.Equal(0, SkillProcess.Instance.GetSkillCount());    // all ended: the turn is not held
        }
    }

    [Fact]
    public void GrayBreaksBesideAPopChangeTurnsOctopusInksItsNeighbours()
    {
        Board(TOP + "Red Red Gray . . . Change . Yellow");
        // Read before the shot, to compare with the colour after the turn.
        Bubble.BubbleColor eChange = BubbleManager.listColorGrid[1 * BubbleManager.nMaxCol + 6];
        Shoot(BubbleType.Red, 180, 979);
        Assert.Equal(".", Cell(1, 2));                                       // gray breaks with the reds beside it
        Assert.Equal("Change", Cell(1, 6));
        Assert.NotEqual(eChange, BubbleManager.listColorGrid[1 * BubbleManager.nMaxCol + 6]);   // a new colour each turn

        Board(TOP + "OctopusRed Red . . . . . . .");
        Shoot(BubbleType.Red, 180, 979);
        Assert.Equal(".", Cell(1, 0));
        Assert.Equal("InkBlue", Cell(0, 0));                                 // its spray turns the blues around it to ink
        Assert.Equal("Blue", Cell(0, 9));
    }
}
