/*
 * Thin static wrappers over Unity Analytics.CustomEvent. The one-value overloads send the value
 * under defaultKey, the subKey overloads send it under the given key, and the last overload passes
 * a dictionary built by the caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Client.Framework.Core
{
    public class AnalyticsEx{
        /// <summary>
        /// Parameter name used when an event carries a single unnamed value.
        /// </summary>
        const string defaultKey = "default";
        public static void Event(string eventKey)
        {
            Analytics.CustomEvent( eventKey );
        }
        public static void Event(string eventKey, int value)
        {
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { defaultKey, value }
            });
        }
        public static void Event(string eventKey, string value)
        {
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { defaultKey, value }
            });
        }
        public static void Event(string eventKey, string subKey, bool value)
        {
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { subKey, value }
            });
        }
        public static void Event(string eventKey, string subKey, int value)
        {
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { subKey, value }
            });
        }
        public static void Event(string eventKey, string subKey, string value)
        {
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { subKey, value }
            });
        }
        public static void Event(string eventKey, string subKey1, int value1, string subKey2, int value2)
        {
            // subKey1 and subKey2 must differ, because the collection initializer calls Add, which
            // throws ArgumentException on a duplicate key.
            Analytics.CustomEvent( eventKey, new Dictionary<string,object>{
                { subKey1, value1 },
                { subKey2, value2 },
            });
        }
        public static void Event(string eventKey, Dictionary<string,object> dict )
        {
            Analytics.CustomEvent( eventKey, dict );
        }
    }
}
