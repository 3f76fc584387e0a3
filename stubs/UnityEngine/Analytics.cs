// Stands in for Unity Analytics (UnityEngine.Analytics): events are logged to Engine.Calls.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics;

public enum AnalyticsResult { Ok }

public static class Analytics
{
    /// <summary>
    /// Always answers Ok; Unity Analytics can also report errors, such as too many parameters.
    /// </summary>
    public static AnalyticsResult CustomEvent(string s, IDictionary<string, object> d)
    {
        Engine.Calls.Add("Analytics.CustomEvent " + s + (d == null ? "" : " " + string.Join(",", d.Select(kv => kv.Key + "=" + kv.Value))));
        return AnalyticsResult.Ok;
    }
    public static AnalyticsResult Transaction(string id, decimal amount, string currency, string receipt, string signature, bool bIAPRouter = false)
    {
        Engine.Calls.Add("Analytics.Transaction " + id + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
        return AnalyticsResult.Ok;
    }
}
