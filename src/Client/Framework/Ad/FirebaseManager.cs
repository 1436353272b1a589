/*
 * Static event-logging entry points with overloads for a key alone and for a key with one or two
 * named values; every method body is empty, so calls return at once.
 */
using UnityEngine;

namespace Client.Framework.Ad
{
    public class FirebaseManager
    {
        public FirebaseManager()
        {
        }

        public static void LoginEvent()
        {
        }

        public static void ScoreEvent(int stageIndex, int value)
        {
        }

        public static void LogEvent(string key)
        {
        }

        public static void LogEvent(string key, string key2, int value)
        {
        }

		public static void LogEvent(string key, string key2, int value2, string key3, int value3)
		{
		}

        public static void LogEvent(string key, string key2, string value)
        {
        }
        public static void LogEvent(string key, string key2, float value)
        {
        }
    }
}
