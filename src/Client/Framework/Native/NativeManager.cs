/*
 * Reports device-side details; here only the app version, read from Application.version.
 */
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Native
{
    /// <summary>
    /// 端末側の情報
    /// </summary>
    public class NativeManager : GameSingleton<NativeManager>
    {
        // アプリのバージョン
        public string GetVersion()
        {
            return Application.version;
        }
    }
}
