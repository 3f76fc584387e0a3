using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// In game, driven through the start program with typed commands.
public class GameJobTests
{
    // From the terms to stage 1 (opening, then the tutorial's talks tapped through to its shot).
    static readonly string[] STAGE1 = { "press AppStart.ButtonAllCheck", "wait 4", "press PopupWelcomeGift.ClickBack",
        "press MenuCanvas.ButtonStart", "wait 12", "touch 360 700", "release 360 700", "touch 360 700", "release 360 700" };
    // Stage 1 is all red: one shot saves both babies, then the clear-shoot and PopupStageClear with its buttons.
    static readonly string[] CLEAR1 = { "touch 360 800", "release 360 800", "wait 14" };
    /// <summary>
    /// Stage 2 follows stage 1's clear. The 4-second wait lets the next stage come up before the
    /// next command.
    /// </summary>
    static readonly string[] STAGE2 = Play.Cmds(STAGE1, CLEAR1, "press PopupStageClear.ClickNext", "wait 4");
    // Shots at the stone walls of stage 2, left and right (the swap tutorial passed first): nothing pops near the babies.
    // Waits long enough that a jellyfish from the last turn has swum off before the next shot (it would add shots).
    static readonly string[] LEFT = { "touch 100 900", "release 100 900", "wait 5.5" };
    /// <summary>
    /// Two shots, one left and one right. Stage 2 starts with 4 shots, so two WALLS in a row empty
    /// it.
    /// </summary>
    static readonly string[] WALLS = Play.Cmds(LEFT, "touch 620 900", "release 620 900", "wait 5.5");
    // From the menu of a seeded player to the stage map.
    static readonly string[] TO_STAGES = Play.Cmds("wait 3", "press MenuCanvas.ButtonStart", "wait 1", Play.COLLECTION_TUTORIAL);

    // A player who has cleared stages 1..nCleared and holds nGold (and these item counts), today's login bonus taken.
    internal static void Seed(Play play, int nCleared, int nGold, params int[] arrItems)
    {
        // Only a new data path goes through the terms and the welcome gift. After that,
        // playerprefs.json exists, so seeding again after a played stage skips them.
        if (!File.Exists(Path.Combine(play.szDataPath, "playerprefs.json")))
            play.Run("press AppStart.ButtonAllCheck", "wait 4", "press PopupWelcomeGift.ClickBack");
        // A login time of now makes today's login bonus count as taken. The gold is overwritten,
        // not added to.
        play.Edit("user_save.dat", d => { d["gold"] = nGold; d["login_time"] = DateTime.Now.Ticks; });
        // save_score is zero-based: stage 1 sits at index 0, as StageClear reads back. So nCleared
        // = 6 fills indexes 0..5.
        play.Edit("stage_save.dat", d => { for (int i = 0; i < nCleared; i++) d["save_score"][i] = 1000; });
        if (arrItems.Length > 0)
            play.Edit("item_save.dat", d => { for (int i = 0; i < 3; i++) d["cnt"][i + 1] = arrItems[i]; });
    }

    // Colours of the catapult's bubbles (loaded, next) and of the one in flight.
    static List<string> Catapult(string szShow, string szIndent = "    ")
    {
        // The block runs from the catapult to the next node at the same two-space depth. Searching
        // from 3 skips the block's own start. Without a following node, IndexOf gives -1 and
        // Substring throws.
        string szBlock = szShow.Substring(szShow.IndexOf("  -Catapult "));
        szBlock = szBlock.Substring(0, szBlock.IndexOf("\n  -", 3));
        // The indent picks the depth. Four spaces are the catapult's direct children (loaded,
        // next); eight spaces are the bubble in flight, one level deeper.
        return Regex.Matches(szBlock, "^" + szIndent + "Bubble_(\\w+) \\[", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
    }

    [Fact]
    public void PlayAStage()
    {
        using (Play play = new Play())
        {
            // Play.Shows(sz)[i] is the output of the i-th "show", so the asserts below index the
            // shows in the order they were typed.
            string sz = play.Run(Play.Cmds(STAGE1, "show", "touch 360 250", "release 360 250", "wait 2", "show",
                "touch 200 600", "drag 300 800", "release 360 800", "wait 1", "show"));
            Assert.Contains("score 0  shots 20  rescue 2/2", Play.Shows(sz)[0]);
            Assert.Contains("textShootCount \"20\"", Play.Shows(sz)[0]);
            Assert.Contains("score 0  shots 20  rescue 2/2", Play.Shows(sz)[1]);   // aimed below the catapult line: no shot
            string szShot = Play.Shows(sz)[2];
            Assert.Contains("shots 19  rescue 0/2", szShot);
            Assert.Equal(2, Regex.Matches(szShot, "cha_starfish\\(Clone\\) \\[SharkBaby\\]").Count);   // both babies saved
            Assert.Contains("textShootCount \"19\"", szShot);
            Assert.Matches("score [1-9]\\d+", szShot);
            Assert.Contains("ef_combo_string_new2(Clone)", szShot);                // combo pops
            // The one shot popped more than ten reds.
            Assert.True(Regex.Matches(Play.Shows(sz)[0], "Bubble_Red \\[Bubble\\]").Count > Regex.Matches(szShot, "Bubble_Red \\[Bubble\\]").Count + 10);
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void Swap()
    {
        using (Play play = new Play())
        {
            // The second swap is pressed while the bubble is still in flight, to check that it is
            // ignored.
            string sz = play.Run(Play.Cmds(STAGE2, "show", "press ButtonManager.ButtonSwap", "show",
                "touch 100 900", "release 100 900", "press ButtonManager.ButtonSwap", "show", "wait 1", "show"));
            Assert.Contains("txtStage \"2\"", Play.Shows(sz)[0]);
            List<string> listBefore = Catapult(Play.Shows(sz)[0]);
            Assert.Equal(2, listBefore.Count);
            Assert.Contains("Well done! Pick the color you need and shoot.", Play.Shows(sz)[1]);
            // Eight spaces: the flying bubble is listed one level under the catapult.
            Assert.Equal(new[] { listBefore[1] }, Catapult(Play.Shows(sz)[2], "        "));   // the swapped-in bubble flies
            // a swap pressed while the bubble flies is ignored: the old loaded one comes up next
            Assert.Equal(listBefore[0], Catapult(Play.Shows(sz)[3])[0]);
            // Stage 2 starts with 4 shots (see Tutorial), so one shot fired leaves 3.
            Assert.Contains("shots 3", Play.Shows(sz)[3]);
            Assert.Contains("ef_hurryup(Clone)", Play.Shows(sz)[3]);                  // few shots left: hurry up
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void Skills()
    {
        using (Play play = new Play())
        {
            // StageItem#n opens stage n + 1: #6 gives txtStage "7".
            Seed(play, 6, 150);
            string sz = play.Run(Play.Cmds(TO_STAGES, "press StageItem#6.ButtonClick", "wait 6", "show",
                "press ButtonManager.ButtonSkill0", "show", "press PopupSkillCharge.ClickBuy", "wait 1", "show",
                "press ButtonManager.ButtonSkill1", "press PopupSkillCharge.ClickBuy", "show", "press PopupShop.ClickBack", "press PopupSkillCharge.ClickBack",
                "press ButtonManager.ButtonSkill0", "show", "touch 360 900", "release 360 900", "wait 4", "show"));
            Assert.Contains("txtStage \"7\"", Play.Shows(sz)[0]);
            Assert.DoesNotContain("ef_skillready_text", Play.Shows(sz)[0]);
            Assert.Contains("mTextCost \"100\"", Play.Shows(sz)[1]);            // an empty gauge: charge it
            // 150 - 100 = 50.
            Assert.Contains("gold 50", Play.Shows(sz)[2]);                        // charged with gold
            Assert.Contains("ef_skillready_text(Clone)", Play.Shows(sz)[2]);
            Assert.Contains("PopupShop", Play.Shows(sz)[3]);                      // too little gold for the yellow one: the shop
            Assert.Contains("gold 50", Play.Shows(sz)[3]);
            Assert.DoesNotContain("PopupSkillCharge", Play.Shows(sz)[4]);
            Assert.Contains("    Bubble_Skill [Bubble]", Play.Shows(sz)[4]);      // the red skill bubble is loaded
            Assert.DoesNotContain("ef_skillready_text", Play.Shows(sz)[4]);
            // The skill bubble costs no shot: the stage's 22 are still there.
            Assert.Matches("score [1-9]\\d*  shots 22 ", Play.Shows(sz)[5]);     // its effect popped the area, no shot spent
            Assert.DoesNotContain("Bubble_Skill", Play.Shows(sz)[5]);
            Assert.Contains("ef_skillready_text(Clone)", Play.Shows(sz)[5]);       // the pops filled a gauge again
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void Items()
    {
        using (Play play = new Play())
        {
            // Thirteen stages cleared, so stage 14 (past the lock at 12) can be played. The
            // asserts show that ButtonItemN reads cnt[N + 1]: item 0 has none (shop), item 1 has
            // one (+5 shots), item 2 has one (the whale).
            Seed(play, 13, 50, 0, 1, 1);
            // Stage 5 first, where the items are locked, then out through the pause to stage 14.
            string sz = play.Run(Play.Cmds(TO_STAGES, "press StageItem#4.ButtonClick", "wait 6", "show", "press ButtonManager.ButtonItem1",
                "press ButtonManager.ButtonPause", "press PopupPause.ClickExit", "wait 3",
                "press StageItem#13.ButtonClick", "wait 6", "show", "press ButtonManager.ButtonItem1", "wait 1", "show",
                "press ButtonManager.ButtonItem0", "show", "press PopupItemShop.ClickFree", "wait 1", "show",
                "press ButtonManager.ButtonItem2", "touch 360 800", "release 360 800", "wait 0.5", "show"));
            Assert.Contains("txtStage \"5\"", Play.Shows(sz)[0]);
            Assert.Contains("TextNum \"12\"", Play.Shows(sz)[0]);                 // locked below stage 12
            // A press on a switched-off button is logged and not called.
            Assert.Contains("ButtonItem1 not called: its button -Item01 is switched off", sz);
            Assert.Contains("txtStage \"14\"", Play.Shows(sz)[1]);
            Assert.DoesNotContain("TextNum \"12\"", Play.Shows(sz)[1]);
            Assert.Contains("shots 30 ", Play.Shows(sz)[1]);
            Assert.Contains("shots 35 ", Play.Shows(sz)[2]);                       // extra bubbles: +5
            // The count board of item 1 went from 1 to 0 after its use.
            Assert.Matches("-Item01\n      CountBoard\n        Text \"0\"", Play.Shows(sz)[2]);
            Assert.Contains("PopupItemShop [PopupItemShop]", Play.Shows(sz)[3]);    // none left: the item shop
            Assert.DoesNotContain("PopupItemShop", Play.Shows(sz)[4]);             // free through an ad, and used
            Assert.Contains("call Ads.Rewarded.Show", Play.Shows(sz)[4]);
            Assert.Contains("ef_basic00(Clone)", Play.Shows(sz)[5]);               // the whale pops the board with its own particles
            Assert.DoesNotContain("ef_combo_string_new2", Play.Shows(sz)[5]);       // and no score over each bubble
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void SpecialBubbles()
    {
        using (Play play = new Play())
        {
            // Seven cleared: StageItem#7 opens stage 8.
            Seed(play, 7, 100);
            string sz = play.Run(Play.Cmds(TO_STAGES, "press StageItem#7.ButtonClick", "wait 6", "show",
                "touch 108 854", "release 108 854", "wait 3", "show"));
            Assert.Contains("txtStage \"8\"", Play.Shows(sz)[0]);
            Assert.Equal(2, Regex.Matches(Play.Shows(sz)[0], "Bubble_Blackhole2 \\[BubbleBlackhole\\]").Count);
            Assert.Single(Regex.Matches(Play.Shows(sz)[1], "Bubble_Blackhole2 \\[BubbleBlackhole\\]"));
            Assert.Single(Regex.Matches(Play.Shows(sz)[1], "Bubble_Blackhole1 \\[BubbleBlackhole\\]"));   // it swallowed the shot
            Assert.Contains("score 0  shots 21 ", Play.Shows(sz)[1]);
            // The plain bubble count is the same before and after: nothing popped or stuck.
            Assert.Equal(Regex.Matches(Play.Shows(sz)[0], "\\[Bubble\\]").Count, Regex.Matches(Play.Shows(sz)[1], "\\[Bubble\\]").Count);
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void Pause()
    {
        using (Play play = new Play())
        {
            // The swap comes first so the swap tutorial does not hold the shot. Pause is pressed
            // while the bubble flies, then again once it has landed.
            string sz = play.Run(Play.Cmds(STAGE2, "press ButtonManager.ButtonSwap", "touch 100 900", "release 100 900", "press ButtonManager.ButtonPause", "show",
                "wait 3", "press ButtonManager.ButtonPause", "touch 360 900", "release 360 900", "press ButtonManager.ButtonSwap", "wait 1", "show", "press PopupPause.ClickFX", "press PopupPause.ClickResume", "show",
                "back", "show", "press PopupPause.ClickExit", "wait 3", "show"));
            Assert.DoesNotContain("PopupPause", Play.Shows(sz)[0]);                 // not while the bubble flies
            Assert.Contains("PopupPause [PopupPause]", Play.Shows(sz)[1]);
            // 4 shots at stage 2, minus the one fired before the pause.
            Assert.Contains("shots 3 ", Play.Shows(sz)[1]);                         // a touch under the pause shoots nothing
            Assert.Contains("ButtonSwap not called: it lies beneath PopupPause", sz);
            Assert.DoesNotContain("PopupPause", Play.Shows(sz)[2]);
            Assert.Contains("PopupPause [PopupPause]", Play.Shows(sz)[3]);          // the back key
            Assert.Contains("StageCanvas [StageCanvas]", Play.Shows(sz)[4]);        // exit to the menu's stage map
            Assert.DoesNotContain("-GameUI", Play.Shows(sz)[4]);
            // ClickFX turned the effects off and that was saved at once.
            Assert.False((bool)play.Saved("user_save.dat")["is_fx"]);
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void StageClear()
    {
        using (Play play = new Play())
        {
            // Next is pressed after 7 seconds, before its button shows, so that press is logged
            // and not called.
            string sz = play.Run(Play.Cmds(STAGE1, "touch 360 800", "release 360 800", "wait 7", "press PopupStageClear.ClickNext", "wait 7", "show",
                "press PopupStageClear.ButtonQuest", "show", "press PopupQuest.ClickBack", "press PopupStageClear.ClickRetry", "wait 4", "show",
                "touch 360 700", "release 360 700", "touch 360 700", "release 360 700", CLEAR1, "show", "press PopupStageClear.ClickMenu", "wait 3", "show"));
            string szClear = Play.Shows(sz)[0];
            Assert.Contains("ClickNext not called: its button objButtonNext is hidden", sz);   // not during the result animation
            Assert.Contains("txtStage \"1\"", szClear);
            Assert.Contains("mTextScore \"515\"", szClear);
            Assert.Contains("mTextGold \"x30\"", szClear);
            Assert.Contains("gold 3530  score 515  shots 0 ", szClear);          // remaining shots went to the clear-shoot
            Assert.Contains("    mSuccessStars0\n    mSuccessStars1\n    mSuccessStars2\n", szClear);   // 515, stage 1's only clear: three stars
            Assert.DoesNotContain("mFailStars", szClear);
            Assert.Contains("objButtonNext", szClear);
            Assert.Contains("PopupQuest [PopupQuest]", Play.Shows(sz)[1]);
            Assert.Contains("shots 20  rescue 2/2", Play.Shows(sz)[2]);                // retry: the stage again
            // The stage is cleared a second time: no gold, so the total stays at 3530.
            Assert.Contains("mTextGold \"x0\"", Play.Shows(sz)[3]);                 // no reward the second time
            Assert.Contains("gold 3530 ", Play.Shows(sz)[3]);
            Assert.Contains("StageCanvas [StageCanvas]", Play.Shows(sz)[4]);
            Assert.Equal(515, (int)play.Saved("stage_save.dat")["save_score"][0]);
            // Index 1 (stage 2) stays 0: it was only reached, not cleared.
            Assert.Equal(0, (int)play.Saved("stage_save.dat")["save_score"][1]);
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void GameOverAndContinue()
    {
        using (Play play = new Play())
        {
            // Stage 1 is played first so playerprefs.json exists; Seed then only sets the saves.
            play.Run(Play.Cmds(STAGE1, CLEAR1));
            Seed(play, 1, 120);
            // Four shots, all at the walls: stage 2's 4 shots spent with nothing cleared.
            string[] arrFail = Play.Cmds(WALLS, WALLS);
            // After the continue there are 5 shots. arrFail (4) plus LEFT (1) spends them, which
            // brings up the second continue.
            string sz = play.Run(Play.Cmds(TO_STAGES, "press StageItem#1.ButtonClick", "wait 6", "press ButtonManager.ButtonSwap",
                arrFail, "show", "press PopupContinue.ClickContinue", "wait 1", "show", arrFail, LEFT, "show", "press PopupContinue.ClickContinue", "show",
                "press PopupShop.ClickBack", "press PopupContinue.ClickBack", "wait 3", "show", "press PopupGameOver.ClickRetry", "wait 4", "show"));
            Assert.Contains("PopupContinue [PopupContinue]", Play.Shows(sz)[0]);      // out of shots
            Assert.Contains("mTextAddCnt \"x5\"", Play.Shows(sz)[0]);
            Assert.Contains("mTextCost \"100\"", Play.Shows(sz)[0]);
            // 120 - 100 = 20.
            Assert.Contains("gold 20 ", Play.Shows(sz)[1]);                            // continued with gold: 5 more shots
            Assert.Contains("shots 5 ", Play.Shows(sz)[1]);
            Assert.DoesNotContain("PopupContinue", Play.Shows(sz)[1]);
            // 150 is more than the 20 gold held.
            Assert.Contains("mTextCost \"150\"", Play.Shows(sz)[2]);                // the second continue costs more
            Assert.Contains("PopupShop", Play.Shows(sz)[3]);                           // too little gold: the shop, no continue
            Assert.Contains("gold 20 ", Play.Shows(sz)[3]);
            Assert.Contains("PopupGameOver [PopupGameOver]", Play.Shows(sz)[4]);
            Assert.Contains("txtStage \"2\"", Play.Shows(sz)[5]);
            // Retry gives stage 2 again with its 4 shots.
            Assert.Contains("shots 4  rescue 2/2", Play.Shows(sz)[5]);
            Assert.DoesNotContain("\n! ", sz);
        }
    }

    [Fact]
    public void Tutorial()
    {
        using (Play play = new Play())
        {
            // Take(5) stops at the wait after the start, before the tutorial taps, so each talk
            // can be shown.
            string sz = play.Run(Play.Cmds(STAGE1.Take(5).ToArray(), "show", "touch 360 700", "release 360 700", "show", "touch 360 700", "release 360 700", "show",
                CLEAR1, "press PopupStageClear.ClickNext", "wait 4", "show", "touch 360 700", "release 360 700", "show", "press ButtonManager.ButtonSwap", "show"));
            Assert.Contains("\"Hi! I am the whale.", Play.Shows(sz)[0]);
            Assert.Contains("tutorial_arrow", Play.Shows(sz)[0]);
            Assert.Contains("Cover(Clone)", Play.Shows(sz)[0]);                      // the bubbles in focus over a cover
            Assert.Contains("\"Drag on the screen to aim", Play.Shows(sz)[1]);       // a tap turns the talk, no shot
            Assert.Contains("shots 20 ", Play.Shows(sz)[1]);
            Assert.Contains("\"Match 3 bubbles", Play.Shows(sz)[2]);
            Assert.Contains("\"Tap the bubble below to swap", Play.Shows(sz)[3]);    // stage 2: the swap step
            Assert.Contains("TouchArrow [TutorialArrow]", Play.Shows(sz)[3]);
            Assert.Contains("\"Tap the bubble below to swap", Play.Shows(sz)[4]);    // waits for the swap button: no shot
            Assert.Contains("shots 4 ", Play.Shows(sz)[4]);
            Assert.Contains("\"Well done!", Play.Shows(sz)[5]);
            Assert.DoesNotContain("\n! ", sz);
        }
    }
}
