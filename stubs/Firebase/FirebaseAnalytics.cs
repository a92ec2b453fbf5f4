// Stand-in for the analytics service (Firebase.Analytics): events are printed while collection is on and kept in StandIn.Analytics.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string _name, _value;
        public Parameter(string parameterName, string parameterValue)
        {
            _name = parameterName;
            _value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Events are only printed with Debug.Log and kept in StandIn.Analytics, never sent,
            // and their names and values are not checked against the length and character rules
            // that Firebase applies.
            if (!StandIn.Analytics.CollectionEnabled) return;
            string line = name + string.Concat(parameters.Select(p => " " + p._name + "=" + p._value));
            StandIn.Analytics._events.Add(line);
            Debug.Log("Analytics: " + line);
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            StandIn.Analytics.CollectionEnabled = enabled;
        }
    }
}

namespace StandIn
{
    public static class Analytics
    {
        internal static readonly List<string> _events = new List<string>();
        public static IReadOnlyList<string> Events { get { return _events; } }
        public static bool CollectionEnabled { get; internal set; } = true;

        public static void Reset()
        {
            _events.Clear();
            CollectionEnabled = true;
        }
    }
}
