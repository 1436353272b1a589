/*
 * Sends GET requests or form POSTs through Unity WWW on a coroutine, and hands the WWW to the
 * callback once it finishes or once ten seconds have passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Core
{
    /// <summary>
    /// HTTP の GET/POST。終わるか TimeOut 秒たったら WWW を渡して呼び返す (時間切れなら isDone は false)
    /// </summary>
    public class Restful : GameSingleton<Restful>
    {
        public const float TimeOut = 10f;

        public void GET(string url, Action<WWW> onCompleted)
        {
            StartCoroutine(Request(new WWW(url), onCompleted));
        }

        public void POST(string url, Dictionary<string, string> post, Action<WWW> onCompleted)
        {
            var form = new WWWForm();
            foreach (var pair in post)
            {
                // Each dictionary pair becomes one form field.
                form.AddField(pair.Key, pair.Value);
            }
            StartCoroutine(Request(new WWW(url, form), onCompleted));
        }

        private IEnumerator Request(WWW www, Action<WWW> onCompleted)
        {
            // The deadline uses Time.time, so it is measured in scaled game time.
            float limit = Time.time + TimeOut;
            while (!www.isDone && Time.time < limit)
            {
                yield return null;
            }
            // The callback runs exactly once for each request, whether or not the request
            // finished.
            onCompleted(www);
        }
    }
}
