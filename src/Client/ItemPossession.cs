/*
 * Tracks owned item counts keyed by itemId and persists them as a single PlayerPrefsEx string.
 * Every public member except Save calls Initialize first, so loading happens lazily on first use
 * and only once.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Model.Master;

namespace Client {
	public class ItemPossession : Singleton<ItemPossession> {
		private enum SaveKey {
			ItemPossession
		}

		private bool _initialized;

		// itemId → count
		private Dictionary<int, int> itemDict = new Dictionary<int, int>();

		private ItemMaster master;

		public void Initialize() {
			if (_initialized) {
				return;
			}

			_Load();
			master = MasterManager.Instance.Get<ItemMaster>();

			_initialized = true;
		}

		public void Add(int itemId, int count = 1, bool save = true) {
			Initialize();

			if (itemDict.ContainsKey(itemId)) {
				itemDict[itemId] += count;
			}
			else {
				itemDict[itemId] = count;
			}

			if (save) {
				Save();
			}
		}

		/// <summary>
		/// Subtracts count and removes the entry once it reaches zero or below, after which
		/// GetItemCount returns 0; unknown ids are ignored.
		/// </summary>
		public void Destory(int itemId, int count = 1, bool save = true) {
			Initialize();
			if (!itemDict.ContainsKey(itemId)) {
				// 存在しないItemだった場合は何もしない
				return;
			}
			itemDict[itemId] -= count;
			if (itemDict[itemId] <= 0) {
				itemDict.Remove(itemId);
			}

			if (save) {
				Save();
			}
		}

		public List<int> GetItemIdList() {
			Initialize();
			return new List<int>(itemDict.Keys);
		}

		public List<int> GetItemIdList(ItemModel.ItemType type) {
			Initialize();
			// Filters by comparing the master's type string with the enum name, so for example
			// Ability matches the type "Ability".
			return new List<int>(itemDict.Keys).Where(id => master.Get(id).type == type.ToString()).ToList();
		}

		public int GetItemCount(int itemId) {
			Initialize();
			if (!itemDict.ContainsKey(itemId)) {
				return 0;
			}
			return itemDict[itemId];
		}

		/// <summary>
		/// The stored format is comma-separated itemId:count pairs; for example {101:3, 205:1}
		/// becomes "101:3,205:1".
		/// </summary>
		public void Save() {
			// アイテムリストを取得し、serializeする。
			// itemId:count の形で保存すればかさばることもないはず
			var list = new List<string>();
			foreach (var itemId in itemDict.Keys) {
				list.Add(string.Format("{0}:{1}", itemId, itemDict[itemId]));
			}
			PlayerPrefsEx.SetString(SaveKey.ItemPossession.ToString(), string.Join(",", list.ToArray()));
		}

		private void _Load() {
			itemDict.Clear();

			string serialized = PlayerPrefsEx.GetString(SaveKey.ItemPossession.ToString());
			// An empty saved string splits into a single empty element, which the loop skips,
			// leaving the dictionary empty.
			string[] list = serialized.Split(',');

			if (list == null || list.Length == 0) {
				return;
			}

			foreach (string itemStr in list) {
				if (string.IsNullOrEmpty(itemStr)) {
					continue;
				}
				string[] item = itemStr.Split(':');
				itemDict[int.Parse(item[0])] = int.Parse(item[1]);
			}
		}
	}
}
