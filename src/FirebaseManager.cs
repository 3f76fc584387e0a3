/*
 * Static wrapper over Firebase Analytics. Init turns collection on only once, guarded by bInit.
 * Both SendEvent overloads pass their event name and parameters straight to LogEvent.
 */
using Firebase.Analytics;

// 파이어베이스 애널리틱스 이벤트 전송
public class FirebaseManager
{
    private static bool bInit = false;

    public static void Init()
    {
        if (bInit)
            return;
        bInit = true;
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    }

    public static void SendEvent(string _szEvent, params Parameter[] _params)
    {
        FirebaseAnalytics.LogEvent(_szEvent, _params);
    }

    public static void SendEvent(string _szEvent, string _szParam, int _nValue)
    {
        FirebaseAnalytics.LogEvent(_szEvent, _szParam, _nValue);
    }
}
