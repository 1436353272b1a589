/*
 * Asks the server whether the running app version must be updated before play goes on. UpdateCheck
 * posts the bundle id, device and current version. It continues through onComplete on a timeout,
 * an error, an empty reply or an unrecognized reply. A reply holding "url=" instead opens the
 * store dialog and never calls onComplete, so the caller's flow stops there. ShowDialog opens the
 * store URL when the dialog is answered, and again after five seconds in any case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Vender;
using Client.Framework.Native;
using UnityEngine.Analytics;
using Client.Framework.Core;
using Client.Game.Scene;

namespace Client.Framework.Server
{
    /// <summary>
    /// アプリ強制アップデートチェックマネージャー
    /// </summary>
    public class ForceUpdateManager : GameSingleton<ForceUpdateManager>
    {
        // 初期化されているか
        private bool initialized = false;

        // BundleID
        string bundleId;

        // Use this for initialization
        public void Initialize(string bundleId)
        {
            this.bundleId = bundleId;
            this.initialized = true;
        }

        /// <summary>
        /// アップデートのチェック
        /// </summary>
        /// <param name="onComplete">完了時の呼び出しメソッド</param>
        public void UpdateCheck(System.Action onComplete)
        {
            // Before Initialize, the method returns without calling onComplete.
            if (!this.initialized) return;

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = this.bundleId;
            post["device"] = ServerConfig.DeviceType.android.ToString();
            // The version comes from NativeManager, so it is the installed app version compared on
            // the server side.
            post["current_version"] = NativeManager.Instance.GetVersion();

            Debug.Log("bundleid:" + post["bundleid"] + " / device:" + post["device"] + " / version:" + post["current_version"]);

            string url = string.Format("{0}{1}", "https://games.example/api/", "common/forceupdate.php"); ;
            Restful.Instance.POST(url, post, (WWW www) =>
            {

                 // タイムアウト
                if(!www.isDone)
                {
                    // A request that did not finish is treated as a timeout, and startup still
                    // goes on through onComplete.
                    Debug.Log("タイムアウトしました");
                    onComplete();
                    return;
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    // An empty body means no update is required.
                    if (string.IsNullOrEmpty(www.text))
                    {
                        Debug.Log("ForceUpdate : [None]");
                        onComplete();
                        return;
                    }
                    else
                    {
                        if (www.text.IndexOf("url=") >= 0)
                        {
                            // [Receive] url=[URL]
                            ShowDialog(www.text.Substring(www.text.IndexOf("url=") + 4));
                        }
                        else
                        {
                            Debug.Log("ForceUpdate : [Unknown Error] : " + www.text);
                            onComplete();
                            return;
                        }
                    }
                }
                else
                {
                    if(www != null)
                    {
                        Debug.Log("ForceUpdate : [Error] " + www.error);
                    }
                    onComplete();
                    return;
                }

            });

        }

        /// <summary>
        /// アプリストアへ遷移する為のダイアログ
        /// </summary>
        /// <param name="url"></param>
        private void ShowDialog(string url)
        {
            if (!this.initialized) return;

            // English is the default; only a Japanese system language switches the text.
            string message = "The store has the latest version. Please update";
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                message = "ストアに最新バージョンがあります。アップデートをしてください";
            }


            Debug.Log("ForceUpdate : ShowDialog : " + url); 

            // The button callback ignores result and opens the store for any answer.
            NativeDialogManager.Instance.ShowSubmitDialog(
                message,
                (bool result) =>{ Application.OpenURL(url); }
           );

            // After five seconds the store URL is opened again whether or not the dialog was
            // answered.
            CoroutineCommon.CallWaitForSeconds(5, () => { 
                Application.OpenURL(url); 
            });
        }
    }
}
