// Stands in for Firebase Analytics and Firebase Remote Config: events are recorded in Engine.Calls; remote config answers the defaults set.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() { return Name + "=" + Value; }
    }

    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled) { Engine.Calls.Add("Firebase.SetAnalyticsCollectionEnabled " + enabled); }

        /// <summary>
        /// Records any name and parameters as given; Firebase Analytics itself drops events whose
        /// names break its rules, such as names over 40 characters.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Engine.Calls.Add("Firebase.LogEvent " + name + (parameters == null || parameters.Length == 0 ? "" : " " + string.Join<Parameter>(" ", parameters)));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        private readonly string szValue;
        internal ConfigValue(string _szValue) { szValue = _szValue; }
        public string StringValue { get { return szValue ?? string.Empty; } }
    }

    // No server here: fetching succeeds with nothing new, so values stay the defaults.
    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, string> dicValue = new Dictionary<string, string>();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            foreach (KeyValuePair<string, object> kv in defaults) dicValue[kv.Key] = Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
            Engine.Calls.Add("RemoteConfig.SetDefaults " + string.Join(",", defaults.Keys));
        }

        /// <summary>
        /// cacheExpiration is ignored here; the real client reuses cached values instead of
        /// fetching while they are younger than it.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            Engine.Calls.Add("RemoteConfig.FetchAsync");
            return Task.CompletedTask;
        }

        public static bool ActivateFetched() { return false; }

        public static ConfigValue GetValue(string key)
        {
            string szValue;
            dicValue.TryGetValue(key, out szValue);
            return new ConfigValue(szValue);
        }
    }
}
