/*
 * Stands in for analytics calls by writing one line tagged "[GA]" to the Unity log for each call.
 * As a GameSingleton, a single instance survives scene loads.
 */
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Analitics
{
    /// <summary>
    /// Google アナリティクスへの送信。ここでは送らずにログに書く
    /// </summary>
    public class GoogleAnaliticsManager : GameSingleton<GoogleAnaliticsManager>
    {
        public void SetUserIDOverride(string userId)
        {
            Debug.Log("[GA] UserId " + userId);
        }

        public void StartSession()
        {
            Debug.Log("[GA] StartSession");
        }

        public void DispatchHits()
        {
            Debug.Log("[GA] DispatchHits");
        }

        public void LogScreen(string screenName)
        {
            Debug.Log("[GA] Screen " + screenName);
        }

        public void LogEvent(string category, string action, string label, long value)
        {
            // The value is written in decimal after the category, action and label, all separated
            // by spaces.
            Debug.Log(string.Format("[GA] Event {0} {1} {2} {3}", category, action, label, value));
        }
    }
}
