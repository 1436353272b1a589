/*
 * Runs the start-up chain once. Each step starts from the previous step's callback, so the order
 * is fixed. After the final synchronous initializers it marks booting as done and runs every
 * waiting callback. Calls that arrive while the chain is running are queued and answered together,
 * and calls after it finishes are answered at once.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Controller.Items;
using UnityEngine;

namespace Client.Framework.Scene
{
    /// <summary>
    /// アプリの起動処理。最初の Initialize で時刻、ユーザー ID、強制アップデート、ジェム、機種変更、
    /// マスター、アイテムを順に準備してから呼び返す。2 回目からはすぐに呼び返す
    /// </summary>
    public class Boot : GameSingleton<Boot>
    {
        /// <summary>
        /// Set only at the very end of the chain; until then, calls are queued.
        /// </summary>
        private bool booted = false;
        private List<Action> waitingList = new List<Action>();

        public void Initialize(string bundleId, Action onCompleted)
        {
            if (booted)
            {
                onCompleted();
                return;
            }
            // 起動中に来た呼び出しは起動が終わるまで待たせる
            waitingList.Add(onCompleted);
            // Only the first caller starts the chain; later callers just wait in the list.
            if (waitingList.Count > 1)
            {
                return;
            }

            Debug.Log("Boot.Initialize");
            DateTimeEx.Instance.Initialize(() =>
            {
                UserIdManager.Instance.Initialize(bundleId, () =>
                {
                    // 強制アップデートが必要ならダイアログのまま先へ進まない
                    ForceUpdateManager.Instance.Initialize(bundleId);
                    // The rest of the chain continues only when UpdateCheck calls back.
                    ForceUpdateManager.Instance.UpdateCheck(() =>
                    {
                        GemManager.Instance.Initialize(bundleId);
                        GemManager.Instance.CompensationCheck((value) =>
                        {
                            DeviceChangeManager.Instance.Initialize(bundleId);
                            MasterManager.Instance.Initialize();
                            ItemInventory.Instance.Initialize();
                            ItemThumbnailController.Instance.Initialize();

                            // booted is set before the callbacks run, so a callback that calls
                            // Initialize again is answered at once instead of being queued.
                            booted = true;
                            Debug.Log("Boot [Completed]");
                            // The list is swapped before invoking, so any calls added during the
                            // loop cannot change it.
                            var callbacks = waitingList;
                            waitingList = new List<Action>();
                            foreach (var callback in callbacks)
                            {
                                callback();
                            }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// アプリに戻った時: 強制アップデートを確かめ直してから呼び返す
        /// </summary>
        public void Resume(Action onCompleted)
        {
            // Only the forced-update check is repeated; the rest of the boot chain does not run
            // again.
            ForceUpdateManager.Instance.UpdateCheck(onCompleted);
        }
    }
}
