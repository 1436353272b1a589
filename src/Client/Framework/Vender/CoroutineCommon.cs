/*
 * Runs a callback after a delay by starting a coroutine on the shared CoroutineCommon instance;
 * the wait uses Unity's WaitForSeconds, so it follows scaled game time.
 */
using System;
using System.Collections;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Vender
{
    /// <summary>
    /// コルーチンの共通処理
    /// </summary>
    public class CoroutineCommon : GameSingleton<CoroutineCommon>
    {
        public static void CallWaitForSeconds(float seconds, Action onFinished)
        {
            Instance.StartCoroutine(Instance.WaitForSeconds(seconds, onFinished));
        }

        private IEnumerator WaitForSeconds(float seconds, Action onFinished)
        {
            yield return new UnityEngine.WaitForSeconds(seconds);
            onFinished();
        }
    }
}
