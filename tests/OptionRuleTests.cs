/*
 * Runs in-process checks on the sound manager singleton, coupon results and stage progress. The
 * class is in the same Engine collection as MenuRuleTests, so it uses RuleSave's folder and does
 * not run alongside that class. Stage scores are put back afterwards, so other tests see the save
 * unchanged.
 */
using SOLVITIX;
using UnityEngine;
using Xunit;

// The rules that options, coupons and choosing a stage rest on: one sound manager, coupon use, stars and the stage lock.
[Collection("Engine")]
public class OptionRuleTests
{
    public OptionRuleTests()
    {
        RuleSave.Init();
    }

    [Fact]
    public void ASecondSoundManagerGoesAndTheMusicPlaysOn()
    {
        Engine.Reset();
        SndMgr sndMgr = Singleton<SndMgr>.Instance;
        sndMgr.PlayBgm("Sound/bgm_title_main");
        new GameObject("SndMgr").AddComponent<SndMgr>();             // as a scene holding one too would bring
        // Engine.Step lets the new component's start-up run. After it, the singleton is still the
        // first instance and its music keeps playing.
        Engine.Step();
        Assert.Same(sndMgr, Singleton<SndMgr>.Instance);
        Assert.True(sndMgr.IsPlayingBgm("Sound/bgm_title_main"));
    }

    [Fact]
    public void CouponCountsOnceAndOnlyForListedCodes()
    {
        Assert.Equal(Coupon.RESULT_CODE.NOTMATCH, Coupon.InputCoupon(""));
        Assert.Equal(Coupon.RESULT_CODE.NOTMATCH, Coupon.InputCoupon("NOPE"));
        Assert.Equal(Coupon.RESULT_CODE.SUCCESS, Coupon.InputCoupon("SHARKBABY"));
        Coupon.UseCoupon("SHARKBABY");
        Assert.Equal(Coupon.RESULT_CODE.USE_COUPON, Coupon.InputCoupon("SHARKBABY"));
        Assert.Equal(Coupon.RESULT_CODE.SUCCESS, Coupon.InputCoupon("BUBBLEFUN"));   // others stay usable
    }

    [Fact]
    public void TheFirstUnclearedStageIsTheLastOpen()
    {
        // save_score is static state that other tests read, so it is copied out here and put back
        // in finally.
        int[] arrKept = (int[])Stage.SAVE_DATA.save_score.Clone();
        try
        {
            Stage.SAVE_DATA.save_score = new int[Stage.MAX_CNT];
            Assert.Equal(1, Stage.GetCurrStage());
            for (int i = 1; i <= 10; i++)
                Stage.SetScore(i, 1600);
            // Scores for stages 1 to 10 make 11 the current stage, while the chapter stays 1.
            Assert.Equal(11, Stage.GetCurrStage());
            Assert.Equal(1, Stage.GetCurrChapter());
        }
        finally
        {
            Stage.SAVE_DATA.save_score = arrKept;
        }
    }
}
