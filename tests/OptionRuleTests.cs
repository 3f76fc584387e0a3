using System.Linq;
using SOLVITIX;
using Xunit;

// The rules that jobs 10, 11 and 15 rest on: coupon use, stars and the stage lock, the cloud save.
[Collection("Engine")]
public class OptionRuleTests
{
    public OptionRuleTests()
    {
        RuleSave.Init();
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
        int[] arrKept = (int[])Stage.SAVE_DATA.save_score.Clone();
        try
        {
            Stage.SAVE_DATA.save_score = new int[Stage.MAX_CNT];
            Assert.Equal(1, Stage.GetCurrStage());
            for (int i = 1; i <= 10; i++)
                Stage.SetScore(i, 1600);
            Assert.Equal(11, Stage.GetCurrStage());
            Assert.Equal(1, Stage.GetCurrChapter());
        }
        finally
        {
            Stage.SAVE_DATA.save_score = arrKept;
        }
    }

    [Fact]
    public void CloudLoadBringsBackWhatWasSaved()
    {
        using (Play play = new Play())
        {
            string[] arr = Play.Shows(play.Run(Play.TO_MENU.Concat(new[] { "back", "press MenuCanvas.ButtonOption",
                "press PopupOption.ClickSave", "press PopupCloudSave.ClickOK",
                "press PopupOption.ClickCoupon", "type WHALE2024", "press PopupCoupon.ClickOK", "show",
                "back", "back", "back", "back",
                "press PopupOption.ClickLoad", "press PopupYesNo.ClickYes", "press PopupCloudLoad.ClickOK", "show",
                "press PopupOption.ClickCoupon", "type WHALE2024", "press PopupCoupon.ClickOK", "show" }).ToArray()));
            Assert.Contains("gold 4000", arr[0]);
            Assert.Contains("gold 3500", arr[1]);
            Assert.DoesNotContain("PopupCouponError", arr[2]);   // the coupon is unused again
            Assert.Contains("textCount \"x500\"", arr[2]);
            Assert.Contains("gold 4000", arr[2]);
        }
    }
}
