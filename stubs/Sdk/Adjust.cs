// Stands in for the Adjust SDK (com.adjust.sdk): tracked events are recorded in Engine.Calls.
using System.Globalization;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken { get; private set; }
        public double? revenue { get; private set; }
        public string currency { get; private set; }
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string szRevenue = adjustEvent.revenue.HasValue ? " " + adjustEvent.revenue.Value.ToString(CultureInfo.InvariantCulture) + " " + adjustEvent.currency : "";
            Engine.Calls.Add("Adjust.trackEvent " + adjustEvent.eventToken + szRevenue);
        }
    }
}
