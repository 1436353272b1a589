/*
 * Keeps two persisted lists: items waiting to be received, and a capped history of items already
 * received. The Add overloads funnel into one that appends, optionally saves and fires
 * onUpdateInventory with the pending count. Recieve applies one pending item through the matching
 * manager, moves it into the history and removes it from the pending list. Initialize must run
 * first, because Recieve uses the item master it caches.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Controller.Actor;
using Client.Game.Controller.Items;
using Client.Game.Controller.Timer;
using Client.Game.Model;
using Client.Game.Model.Master;

namespace Client {
	public class ItemInventory : Singleton<ItemInventory> {
		private ItemMaster master;

		private const int HistoryCount = 30;

		private enum SaveKey {
			ItemInventoryList,
			RecievedItemInventoryList
		}

		// 所持アイテムが更新された時に呼ばれるコールバック
		public Action<int> onUpdateInventory = (a) => {
		};

		// 所持アイテムリスト
		private List<ItemInventoryModel> itemInventoryList = new List<ItemInventoryModel>();

		// 受取済みアイテムリスト
		private List<ItemInventoryModel> recievedInventoryList = new List<ItemInventoryModel>();

		/// <summary>
		/// 端末内ストレージからアイテム一覧を読み込む
		/// </summary>
		public void Initialize() {
			master = MasterManager.Instance.Get<ItemMaster>();
			itemInventoryList = PlayerPrefsEx.GetList<ItemInventoryModel>(SaveKey.ItemInventoryList.ToString());
			recievedInventoryList = PlayerPrefsEx.GetList<ItemInventoryModel>(SaveKey.RecievedItemInventoryList.ToString());
		}

		#region 追加

		/// <summary>
		/// Expands a product into one pending entry per item it contains; each entry's comment is
		/// overrideComment when that is non-empty, otherwise the product name. A call of the form
		/// Add(int, string) resolves here, while Add(int, int, string) goes to the item overload.
		/// </summary>
		public void Add(int productId, string overrideComment = "", int periodDay = 0, bool save = true) {
			// 同じ productId のデータをまとめて渡し、itemId、count、commentの全てを同時に取得する
			var product = Singleton<ProductController>.Instance.Get(productId);
			if (product == null) {
				UnityEngine.Debug.LogWarningFormat("[ItemInvetory] productId[{0}]がマスターにありません", productId);
				return;
			}

			foreach (var data in product.itemDataList) {
				var comment = string.IsNullOrEmpty(overrideComment) ? product.name : overrideComment;
				Add(data.itemId, data.count, comment, periodDay, save);
			}
		}

		public void Add(int itemId, int count, string comment, int periodDay = 0, bool save = true) {
			Add(new ItemInventoryModel(itemId, count, comment, periodDay), save);
		}

		public void Add(ItemInventoryModel item, bool save = true) {
			itemInventoryList.Add(item);
			if (save) {
				Save();
			}
			// Subscribers receive the number of pending entries, not the id of the added item.
			onUpdateInventory(itemInventoryList.Count);
		}

		#endregion

		#region セーブ・ロード

		/// <summary>
		/// 端末内ストレージにアイテム一覧を保存する
		/// </summary>
		public void Save() {
			PlayerPrefsEx.SetList(SaveKey.ItemInventoryList.ToString(), itemInventoryList);
			PlayerPrefsEx.SetList(SaveKey.RecievedItemInventoryList.ToString(), recievedInventoryList);
		}

		#endregion

		#region データ取得

		/// <summary>
		/// Returns the live list, so a caller's changes alter the inventory without being saved.
		/// </summary>
		public List<ItemInventoryModel> GetItemInventryList() {
			return itemInventoryList;
		}

		public List<ItemInventoryModel> GetRecievedInventryList() {
			return recievedInventoryList;
		}

		#endregion

		#region 受取

		public void AllRecieve() {
			// Iterates from the end because Recieve removes at the given index; going forward
			// would shift later entries down and skip them. Each call also saves, so this saves
			// once per item.
			for (int i = itemInventoryList.Count - 1; i >= 0; i--) {
				Recieve(i, true);
			}
		}

		public void Recieve(int index, bool save = true) {
			ItemInventoryModel item = itemInventoryList[index];
			ItemModel model = master.Get(item.itemId);
			// Items missing from the master stay pending and are not moved to the history.
			if (model == null) {
				return;
			}

			// itemId を参照して加算しアイテムを受け取る
			switch (model.GetItemType()) {
				case ItemModel.ItemType.Gem:
					GemManager.Instance.Add(item.count, true, true);
					break;
				case ItemModel.ItemType.Coin:
					CoinManager.Instance.Add(item.count, false);
					break;
				case ItemModel.ItemType.Chara:
					// The master's comment field is parsed as the index of the character to
					// unlock.
					CharaTypeController.Instance.GettedCatIndex(int.Parse(model.comment));
					break;
				case ItemModel.ItemType.StartAbility:
				case ItemModel.ItemType.Ability:
				case ItemModel.ItemType.Equipment:
					// ライフはレア扱いだが直接加算で特殊処理
					if (model.id == 300) {
						LifeCountController.Instance.AddLife(1);
					}
					else {
						ItemPossession.Instance.Add(model.id, item.count);
					}
					break;
			}

			// 受取済み一覧へ
			if (recievedInventoryList.Count >= HistoryCount) {
				recievedInventoryList.RemoveAt(0);
			}
			item.createdAt = DateTimeEx.NowString();
			recievedInventoryList.Add(item);

			// The same object is moved across, so its createdAt now holds the time it was
			// received.
			itemInventoryList.RemoveAt(index);

			if (save) {
				Save();
			}
			onUpdateInventory(itemInventoryList.Count);
		}

		#endregion
	}
}
