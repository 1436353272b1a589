/*
 * Grants a once-per-day login bonus from a repeating schedule in the login bonus master, using two
 * PlayerPrefsEx keys to remember the last bonus date and a running index. Check is the entry
 * point, and it calls onComplete either immediately on an already-rewarded day or after the dialog
 * closes.
 */
using System;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using UnityEngine;

namespace Client.Game.Controller.Items {
	/// <summary>
	/// ログインボーナス
	/// </summary>
	public class LoginBonusController : GameSingleton<LoginBonusController> {
		public enum SaveKey {
			LastLoginBonusDay,	// 最終ログインボーナス日付
			LoginBonusIndex,	// ログインボーナスのインデックス
		}

		[SerializeField]
		LoginBonusDialog dialog;

		const int DefaultLoginBonusId = 1;

		// 初期化済みフラグ
		private bool initialized;

		public void Initialize() {
			if (initialized)
				return;

			initialized = true;
		}

		// 最終ログイン日付とインデックスをチェック、当日初回ならダイアログを表示し、アイテムを付与する
		public void Check(Action onComplete) {
			// チェック時刻
			var lastBonus = PlayerPrefsEx.GetString(SaveKey.LastLoginBonusDay.ToString());
			var now = DateTimeEx.Today;
			// 同じ日ならチェックしない
			if (lastBonus == now) {
				onComplete();
				return;
			}

			// 当日分のログインボーナスをダイアログに表示、付与
			var master = MasterManager.Instance.Get<LoginBonusMaster>();
			int maxCount = master.GetList(DefaultLoginBonusId).Count;
			int index = PlayerPrefsEx.GetInt(SaveKey.LoginBonusIndex.ToString());
			// The stored index only grows and the modulo wraps it onto the schedule; for example,
			// with 7 entries an index of 9 selects entry 2.
			var model = master.Get(DefaultLoginBonusId, index % maxCount);
			var product = Singleton<ProductController>.Instance.Get(model.productId);
			foreach (var data in product.itemDataList) {
				// Rewards go into ItemInventory as pending entries, not directly into the player's
				// balances.
				Singleton<ItemInventory>.Instance.Add(data.itemId, data.count, product.comment);
			}

			// 当日の日付とインデックスを保存
			PlayerPrefsEx.SetString(SaveKey.LastLoginBonusDay.ToString(), now);
			PlayerPrefsEx.SetInt(SaveKey.LoginBonusIndex.ToString(), index + 1);

			// ダイアログを表示
			dialog.Show(DefaultLoginBonusId, index % maxCount, () => {
				onComplete();
			});
		}
	}
}
