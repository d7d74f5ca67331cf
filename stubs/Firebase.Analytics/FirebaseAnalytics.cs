// Stands in for Firebase Analytics: LogEvent records each event in Events (nothing is sent).
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string name, Parameter[] parameters)> Events = new List<(string, Parameter[])>();

        /// <summary>
        /// The real SDK keeps no such list; here the list is emptied whenever EngineHost.Resetting
        /// fires.
        /// </summary>
        static FirebaseAnalytics() { EngineHost.Resetting += Events.Clear; }

        public static string ParameterValue { get { return "value"; } }

        public static void LogEvent(string name, params Parameter[] parameters) { Events.Add((name, parameters)); }
    }

    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    }
}
