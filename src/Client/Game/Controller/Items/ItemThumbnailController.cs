/*
 * Resolves item and product IDs to thumbnail sprites and to display text. Initialize queues the
 * sprite sheets with ResourceManager, sets IsReady in the load-complete callback, caches the item
 * and equipment masters and initializes ProductController; the getters rely on those cached
 * masters and assert IsReady. A lookup picks a sheet path from the item's type through
 * convertTypeDict and spriteSheetPath, or from the equipment master for types not in
 * convertTypeDict, and then asks ResourceManager for the named sprite in that sheet. Product
 * lookups use the product's own thumbnail when it has one and otherwise fall back to the thumbnail
 * of the product's first item.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Model;
using Client.Game.Model.Master;
using UnityEngine;

namespace Client.Game.Controller.Items {
	/// <summary>
	/// アイテムサムネイル画像の管理
	/// </summary>
	public class ItemThumbnailController : GameSingleton<ItemThumbnailController> {
		private enum ItemType {
			Gem,
			Coin,
			StartAbility,
			Ability,
			Chara,
			EquipmentHat,
			EquipmentNeck,
		}

		/// <summary>
		/// Maps model item types to local sheet keys; Equipment has no entry, so
		/// _GetThumbnailSheetName resolves it through the equipment master instead.
		/// </summary>
		private readonly Dictionary<ItemModel.ItemType,ItemType> convertTypeDict
			= new Dictionary<ItemModel.ItemType, ItemType> {
				{ItemModel.ItemType.Gem, ItemType.Gem},
				{ItemModel.ItemType.Coin, ItemType.Coin},
				{ItemModel.ItemType.StartAbility, ItemType.StartAbility},
				{ItemModel.ItemType.Ability, ItemType.Ability},
				{ItemModel.ItemType.Chara, ItemType.Chara},
			};

		/// <summary>
		/// Every non-equipment type shares the product sheet, and only the two equipment kinds have
		/// sheets of their own; these values also decide which sheets Initialize loads.
		/// </summary>
		private readonly Dictionary<ItemType, string> spriteSheetPath
			= new Dictionary<ItemType, string> {
				{ItemType.Gem, productSheetPath},
				{ItemType.Coin, productSheetPath},
				{ItemType.StartAbility, productSheetPath},
				{ItemType.Ability, productSheetPath},
				{ItemType.Chara, productSheetPath},
				{ItemType.EquipmentHat, "Sprites/Thumbnail/Equipment/EquipmentHatSheet"},
				{ItemType.EquipmentNeck, "Sprites/Thumbnail/Equipment/EquipmentNeckSheet"},
			};

		private const string productSheetPath = "Sprites/Thumbnail/thumbnailSheet";

		// 初期化済みフラグ
		private bool initialized;

		public bool IsReady { get; private set; }

		private ItemMaster itemMaster;
		private EquipmentMaster equipmentMaster;

		/// <summary>
		/// Runs once, since later calls return at the initialized check; IsReady turns true only
		/// when the ResourcesLoaded callback runs.
		/// </summary>
		public void Initialize() {
			if (initialized) {
				return;
			}

			// Masterは、ここで、欲しいアイテム画像のシートで切り替える処理
			equipmentMaster = MasterManager.Instance.Get<EquipmentMaster>();

			// 全てのスプライトシートを読み込む。
			foreach (string resourcePath in spriteSheetPath.Values) {
				// Empty paths are skipped rather than passed to the loader.
				if (string.IsNullOrEmpty(resourcePath)) {
					continue;
				}
				ResourceManager.Instance.LoadSpriteSheets(resourcePath);
			}
			ResourceManager.Instance.LoadSpriteSheets(productSheetPath);

			// 全アイテム画像読み込み
			ResourceManager.Instance.ResourcesLoaded(() => {
				IsReady = true;
			});
			itemMaster = MasterManager.Instance.Get<ItemMaster>();

			// ProductControllerをこの時点で初期化しないとthumbnailが正しく読み込まれないので初期化
			Singleton<ProductController>.Instance.Initialize();

			initialized = true;
		}

		/// <summary>
		/// Scans the master rows for this product and uses the first row that has a thumbnail name,
		/// taking the sheet from that row's item; if no row has one, it falls back to the first
		/// row's item. Unlike the other getters it does not assert IsReady.
		/// </summary>
		public Sprite GetItemThumbnailByProductId(int productId) {
			var master = MasterManager.Instance.Get<ProductMaster>();
			var products = master.GetList(productId);
			foreach (var model in products) {
				if (!string.IsNullOrEmpty(model.thumbnail)) {
					var itemmodel = itemMaster.Get(model.itemId);
					string resourcepath = _GetThumbnailSheetName(itemmodel);
					// thumbnail設定あり
					return ResourceManager.Instance.GetSprite(resourcepath, model.thumbnail);
				}
			}
			// thumbnail設定なし
			return GetItemThumbnail(products[0].itemId);
		}

		/// <summary>
		/// アイテムサムネイルを取得
		/// </summary>
		/// <returns>The item thumbnail.</returns>
		/// <param name="itemId">アイテムのID</param>
		public Sprite GetItemThumbnail(int itemId) {
			Debug.AssertFormat(IsReady, "Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");

			// アイテムマスターからアイテム情報を取得→sheetとspriteの名前が決定する
			var item = itemMaster.Get(itemId);
			if (item == null) {
				Debug.LogWarningFormat("[ItemThumbnailController] itemId[{0}]がマスターにありません", itemId);
				return null;
			}

			string resourceName = _GetThumbnailSheetName(item);
			string spriteName = item.thumbnail;
			// Example: item 1203 with an empty thumbnail looks up the sprite named "1203" in its
			// sheet.
			if (string.IsNullOrEmpty(spriteName)) {
				// thumbnailがnullだったらspriteName=itemId
				spriteName = itemId.ToString();
			}

			return ResourceManager.Instance.GetSprite(resourceName, spriteName);
		}

		/// <summary>
		/// For equipment, a "Hat" equipmentType selects the hat sheet, and any other value,
		/// including an unrecognised one, selects the neck sheet.
		/// </summary>
		private string _GetThumbnailSheetName(ItemModel model) {
			if (convertTypeDict.ContainsKey(model.GetItemType())) {
				return spriteSheetPath[convertTypeDict[model.GetItemType()]];
			}

			// 装備の場合は装備のタイプで判別
			var equipment = equipmentMaster.Get(model.id);
			if (equipment.equipmentType == "Hat") {
				return spriteSheetPath[ItemType.EquipmentHat];
			}
			else {
				return spriteSheetPath[ItemType.EquipmentNeck];
			}
		}

		/// <summary>
		/// 商品サムネイルを取得。商品サムネイルがある場合はそれを優先して返す
		/// </summary>
		/// <returns>The product thumbnail.</returns>
		/// <param name="productId">商品ID</param>
		public Sprite GetProductThumbnail(int productId) {
			Debug.AssertFormat(IsReady, "Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");

			// アイテムマスターからアイテム情報を取得→sheetとspriteの名前が決定する
			var item = Singleton<ProductController>.Instance.Get(productId);
			if (item == null) {
				Debug.LogWarningFormat("[ItemThumbnailController] productId[{0}]がマスターにありません", productId);
				return null;
			}

			// Product thumbnails always come from the shared product sheet, whatever the item
			// type.
			string resourceName = productSheetPath;
			string spriteName = item.thumbnail;

			// thumbnailがない場合は商品内1つ目のcountを持つitemのthumbnailを代わりに使用する
			if (string.IsNullOrEmpty(spriteName)) {
				// The fallback goes through GetItemThumbnail, so it uses the item's own sheet and
				// its id-as-name rule.
				return GetItemThumbnail(item.itemDataList[0].itemId);
			}

			return ResourceManager.Instance.GetSprite(resourceName, spriteName);
		}

		/// <summary>
		/// 商品サムネイルのテキストを取得
		/// </summary>
		/// <returns>テキスト</returns>
		/// <param name="productId">商品ID</param>
		public string GetProductThumbnailText(int productId) {
			Debug.AssertFormat(IsReady, "Resourceの読み込みが終了する前にItemThumbnailControllerが呼ばれました");

			// アイテムマスターからアイテム情報を取得→sheetとspriteの名前が決定する
			var item = Singleton<ProductController>.Instance.Get(productId);
			if (item == null) {
				Debug.LogWarningFormat("[ItemThumbnailController] productId[{0}]がマスターにありません", productId);
				return string.Empty;
			}

			var model = MasterManager.Instance.Get<ItemMaster>().Get(item.itemDataList[0].itemId);
			if (model == null) {
				return string.Empty;
			}

			// Only the first itemDataList entry counts: a count of 1 yields just the name, and for
			// example name "Gem" with count 50 yields "Gemx50".
			if (item.itemDataList[0].count == 1) {
				return model.name;
			}
			else {
				return string.Format("{0}x{1}", model.name, item.itemDataList[0].count);
			}
		}
	}
}
