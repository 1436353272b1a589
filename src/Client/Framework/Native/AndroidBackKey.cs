/*
 * Keeps at most one back-key handler per scene and checks for it every frame. Unity reports the
 * Android back button as KeyCode.Escape.
 */
using System;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Native
{
    /// <summary>
    /// Android のバックキー。Set した処理をキーが押されたフレームに実行する。Reset で何もしなくなる
    /// </summary>
    public class AndroidBackKey : SceneSingleton<AndroidBackKey>
    {
        private Action onBack;

        public void Set(Action onBack)
        {
            // Replaces any earlier handler, since only one is kept.
            this.onBack = onBack;
        }

        public void Reset()
        {
            onBack = null;
        }

        private void Update()
        {
            if (onBack != null && Input.GetKeyDown(KeyCode.Escape))
            {
                onBack();
            }
        }
    }
}
