// Stands in for the parts of the Google Play Games JNI bindings and the MonsterLove state machine that the vendored src files name but lack.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class GoogleApiClient { }
    public interface PendingResult<R> { } // the plugin says where R : Result, but Result is in src
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}

namespace FiniteStateMachine.StateMachine
{
    public class StateMapping { }
}
