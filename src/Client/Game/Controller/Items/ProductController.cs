/*
 * Builds an in-memory product catalog from the product master and keeps a persisted purchase log.
 * Initialize must run before Get, Buy and the log queries: it groups master rows by productId into
 * ItemProduct objects and reloads the log from PlayerPrefsEx, sorted by time. Buy records a log
 * entry and then routes each item in the product to the manager that owns it, by item type;
 * RegistLog caps the log and persists it on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Model;
using Client.Game.Model.Master;

namespace Client.Game.Controller.Items {
	/// <summary>
	/// 商品の管理
	/// </summary>
	public class ProductController : Singleton<ProductController> {
		/// <summary>
		/// Serialized through PlayerPrefsEx; createdAt is stored as a DateTime string and parsed
		/// back for sorting and for the daily counts.
		/// </summary>
		[Serializable]
		private class ProductLog {
			public ProductLog() {
			}

			public ProductLog(int productId) {
				this.productId = productId;
				createdAt = DateTime.Now.ToString();
			}

			public int productId { get; set; }

			public string createdAt { get; set; }
		}

		private enum SaveKey {
			ProductLogList
		}

		// 商品IDから商品を取得できる辞書
		private Dictionary<int, ItemProduct> productDict = new Dictionary<int, ItemProduct>();

		// ログリスト（1~）
		private List<ProductLog> productLogList = new List<ProductLog>();

		// 最大ログ保存数
		private int MaxLogCount = 50;

		/// <summary> 初期化 </summary>
		public void Initialize() {
			// 商品マスタ読み込み
			var master = MasterManager.Instance.Get<ProductMaster>();
			// Several master rows can share a productId; the first creates the ItemProduct and
			// later rows are appended to it, so one product can carry several items.
			foreach (var model in master.allList) {
				if (!productDict.ContainsKey(model.productId)) {
					var itemProduct = new ItemProduct(model);
					productDict[model.productId] = itemProduct;
				}
				else {
					productDict[model.productId].Add(model);
				}
			}

			// 購入ログ読み込み
			productLogList = PlayerPrefsEx.GetList<ProductLog>(SaveKey.ProductLogList.ToString());
			// Sorting keeps the list oldest-first, which both LastOrDefault in GetLastBuyDay and
			// the oldest-first trimming in RegistLog depend on.
			if (productLogList.Count > 1) {
				productLogList = productLogList.OrderBy(log => DateTimeEx.ToUnixTime(DateTime.Parse(log.createdAt))).ToList();
			}
		}

		/// <summary>
		/// 商品を取得。
		/// </summary>
		public ItemProduct Get(int productId) {
			return productDict.ContainsKey(productId) ? productDict[productId] : null;
		}

		/// <summary>
		/// 最後に買った日時を取得。
		/// </summary>
		public string GetLastBuyDay(int productId) {
			var lastlog = productLogList.LastOrDefault(product => product.productId == productId);

			if (lastlog == null) {
				return string.Empty;
			}
			return lastlog.createdAt;
		}

		/// <summary>
		/// 今日買った数を取得。
		/// </summary>
		public int GetTodayBuyCount(int productId) {
			// Counts only entries whose parsed date equals today's local date; because at most
			// MaxLogCount entries are kept, purchases that have been trimmed out are no longer
			// counted.
			var day = DateTime.Today;
			return productLogList.Count(
				product => product.productId == productId && DateTime.Parse(product.createdAt).Date == day);
		}

		/// <summary>
		/// 商品を購入する
		/// </summary>
		public void Buy(int productId) {
			// アイテムマスタ読み込み
			var itemMaster = MasterManager.Instance.Get<ItemMaster>();

			RegistLog(productId);

			var product = Get(productId);
			foreach (var data in product.itemDataList) {
				ItemModel itemModel = itemMaster.Get(data.itemId);
				// Chara items grant nothing here, item 300 goes to ItemInventory as a pending
				// entry, and other ability and equipment items are added straight to
				// ItemPossession; item types outside these cases are ignored.
				switch (itemModel.GetItemType()) {
					case ItemModel.ItemType.Gem:
						GemManager.Instance.Add(data.count, true, true);
						break;
					case ItemModel.ItemType.Coin:
						CoinManager.Instance.Add(data.count, false);
						break;
					case ItemModel.ItemType.Chara:
						break;
					case ItemModel.ItemType.StartAbility:
					case ItemModel.ItemType.Ability:
					case ItemModel.ItemType.Equipment:
						if (itemModel.id == 300) {
							ItemInventory.Instance.Add(data.itemId, data.count, product.comment);
						}
						else {
							ItemPossession.Instance.Add(data.itemId, data.count);
						}
						break;
				}
			}
		}

		/// <summary>
		/// 購入ログ保存。
		/// </summary>
		public void RegistLog(int productId) {
			productLogList.Add(new ProductLog(productId));
			// Example: adding a 51st entry removes index 0, the oldest, which leaves 50.
			if (productLogList.Count > MaxLogCount) {
				productLogList.RemoveAt(0);
			}
			PlayerPrefsEx.SetList(SaveKey.ProductLogList.ToString(), productLogList);
		}

		/// <summary>
		/// 購入ログ消去。
		/// </summary>
		public void ClearRegistList() {
			productLogList.Clear();
			PlayerPrefsEx.SetList(SaveKey.ProductLogList.ToString(), new List<ProductLog>());
		}
	}
}
