/*
 * A first run shows the terms, and after they are accepted shows the menu and schedules a local
 * notification. A second run on the same save folder goes straight to the menu, so acceptance is
 * kept.
 */
using Xunit;

// The terms, accepted once, then the menu.
public class StartJobTests
{
    [Fact]
    public void TermsAcceptedOnceThenMenu()
    {
        using (Play play = new Play())
        {
            string szFirst = play.Run("show", "press AppStart.ButtonAllCheck", "wait 4", "show");
            Assert.Contains("Terms of Service", szFirst);
            Assert.Contains("MenuCanvas", szFirst);
            Assert.Contains("ScheduleLocalNotification", szFirst);

            string szNext = play.Run("wait 3", "show");
            Assert.DoesNotContain("Terms of Service", szNext);
            Assert.Contains("MenuCanvas", szNext);
        }
    }
}
