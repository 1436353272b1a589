/*
 * Lists the store items in PurchaseDialog with Purchase as the buy action. Purchase asks
 * BillingStore to buy the product and, only when the result is paid, passes the returned product
 * ID to onBuySuccess.
 */
using System;
using System.Collections.Generic;
using Billing;
using Client.Framework.Core;
using Client.Game.View.Dialog;
using UnityEngine;

namespace Client.Game.Controller
{
    /// <summary>
    /// 課金。商品を PurchaseDialog に並べ、買うボタンで課金ストアに購入を頼む。支払われた時だけ onBuySuccess に商品 ID を渡す
    /// </summary>
    public class PurchaserController : SceneSingleton<PurchaserController>
    {
        public class ItemData
        {
            public string productId;
            public string name;
            // スピードアイテムの個数 (買い切りは 0)
            public int count;
        }

        // 買い切りの商品。[0] は広告削除
        public static List<string> NonConsumableItemList = new List<string>
        {
            GameConfig.BundleId + ".removead",
        };

        /// <summary>
        /// Product IDs are the bundle ID plus a suffix; the first entry reuses
        /// NonConsumableItemList[0].
        /// </summary>
        private static List<ItemData> itemList = new List<ItemData>
        {
            new ItemData { productId = NonConsumableItemList[0], name = "Remove ads", count = 0 },
            new ItemData { productId = GameConfig.BundleId + ".fastitem5", name = "Fast item x5", count = 5 },
            new ItemData { productId = GameConfig.BundleId + ".fastitem15", name = "Fast item x15", count = 15 },
        };

        [SerializeField]
        private PurchaseDialog purchaseDialog;

        public Action<string> onBuySuccess;

        public ItemData GetItemData(string key)
        {
            // Returns null when no item has that product ID.
            return itemList.Find(data => data.productId == key);
        }

        public void ShowItemDialog(Action onClosed)
        {
            purchaseDialog.Show(itemList, Purchase, onClosed);
        }

        public void Purchase(string productId)
        {
            BillingStore.Purchase(productId, (id, paid) =>
            {
                if (!paid)
                {
                    Debug.Log("PurchaserController : not paid " + id);
                    return;
                }
                // onBuySuccess must be set before a paid result arrives; it receives the ID from
                // the store callback, not the requested one.
                onBuySuccess(id);
            });
        }
    }
}
