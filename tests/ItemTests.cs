/*
 * Exercises the item economy: pending inventory, owned items, purchases and their log, the daily
 * login bonus and thumbnails, all driven by master data. Most tests boot the inventory and
 * thumbnail controllers and wait for the sheets first, since products and thumbnails are looked up
 * from them. Grants are checked where they land (gems, coins, cats, lives or ItemPossession)
 * depending on the item. Persistence is checked by Play.ResetSingletons, after which fresh
 * instances must read the same state back from PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Framework.Server;
using Client.Game.Controller.Actor;
using Client.Game.Controller.Items;
using Client.Game.Controller.Timer;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ItemTests
    {
        // Boot と同じ順: アイテム一覧とサムネイル (商品も) を初期化し、シートの読み込みを待つ
        private static void BootItems()
        {
            ItemInventory.Instance.Initialize();
            ItemThumbnailController.Instance.Initialize();
            Assert.True(Play.Until(() => ItemThumbnailController.Instance.IsReady, 5));
        }

        private static void SetField(object target, string name, object value)
        {
            // Only private instance fields are found, so a public or static name makes GetField
            // return null and SetValue throw.
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            // Parenting under the dialog keeps the wired Text and Image objects inside its
            // hierarchy.
            return go.AddComponent<T>();
        }

        private static int StoredLogCount()
        {
            // The log is stored as a JSON array under ProductLogList; Count gives the stored
            // length, independent of the in-memory list.
            return LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("ProductLogList")).Count;
        }

        [Fact]
        public void PendingInventoryGrantsByTypeAndReadsBack()
        {
            Play.Reset();
            BootItems();
            var inventory = ItemInventory.Instance;
            // Add(productId) expands a product into its items: product 4 gives item 200 x3 and
            // item 1 x5 with the product name as comment, product 2 with a comment override gives
            // item 2 x100, and unknown product 999 adds nothing.
            inventory.Add(4);
            inventory.Add(2, "bonus");
            inventory.Add(999);
            var pending = inventory.GetItemInventryList();
            Assert.Equal(new[] { 200, 1, 2 }, pending.Select(m => m.itemId));
            Assert.Equal(new[] { 3, 5, 100 }, pending.Select(m => m.count));
            Assert.Equal(new[] { "Starter Set", "Starter Set", "bonus" }, pending.Select(m => m.comment));

            // Receiving index 0 moves item 200 into possession with its count of 3.
            inventory.Recieve(0);
            Assert.Equal(3, ItemPossession.Instance.GetItemCount(200));
            inventory.Add(9999, 1, "not in master");
            inventory.Add(7);
            inventory.Add(3);
            inventory.AllRecieve();

            // AllRecieve grants everything it can; item 9999 has no master entry, so it stays
            // pending.
            Assert.Equal(new[] { 9999 }, inventory.GetItemInventryList().Select(m => m.itemId));
            Assert.Equal(new[] { 200, 300, 100, 2, 1 }, inventory.GetRecievedInventryList().Select(m => m.itemId));
            Assert.All(inventory.GetRecievedInventryList(), m => Assert.False(string.IsNullOrEmpty(m.createdAt)));
            // Each item lands in its own store: item 1 in gems, item 2 in coins, item 100 in the
            // cat list, and the life item raises Life to 4, which is why 300 is not counted as
            // possessed.
            Assert.Equal(5, GemManager.Instance.Gems);
            Assert.Equal(100, CoinManager.Instance.Coins);
            Assert.Equal(new List<int> { 0 }, CharaTypeController.Instance.GetGettedCatIndexList());
            Assert.Equal(4, LifeCountController.Instance.Life);
            Assert.Equal(0, ItemPossession.Instance.GetItemCount(300));

            // Fresh instances must read back the pending list, its comment and the received
            // history.
            Play.ResetSingletons();
            ItemInventory.Instance.Initialize();
            Assert.Equal(new[] { 9999 }, ItemInventory.Instance.GetItemInventryList().Select(m => m.itemId));
            Assert.Equal("not in master", ItemInventory.Instance.GetItemInventryList()[0].comment);
            Assert.Equal(new[] { 200, 300, 100, 2, 1 }, ItemInventory.Instance.GetRecievedInventryList().Select(m => m.itemId));
        }

        [Fact]
        public void ReceivedHistoryKeepsHistoryCount()
        {
            Play.Reset();
            BootItems();
            for (int i = 0; i < 35; i++)
            {
                ItemInventory.Instance.Add(301, 1, "x", 0, false);
            }
            ItemInventory.Instance.AllRecieve();
            Assert.Empty(ItemInventory.Instance.GetItemInventryList());
            // Received history is capped at 30 entries while possession still counts all 35 items.
            Assert.Equal(30, ItemInventory.Instance.GetRecievedInventryList().Count);
            Assert.Equal(35, ItemPossession.Instance.GetItemCount(301));
        }

        [Fact]
        public void PossessionCountsAndSavesIdCount()
        {
            Play.Reset();
            var possession = ItemPossession.Instance;
            possession.Add(301, 2);
            possession.Add(400);
            possession.Add(301);
            // Item 400 drops to 0 and is left out of the stored id:count string; destroying
            // unknown item 999 is ignored.
            possession.Destory(400);
            possession.Destory(999);
            Assert.Equal(3, possession.GetItemCount(301));
            Assert.Equal(0, possession.GetItemCount(400));
            Assert.Equal("301:3", PlayerPrefs.GetString("ItemPossession"));

            possession.Add(401, 2);
            // Item 401 had 2, so one destroy leaves 1 and keeps it in the list.
            possession.Destory(401);
            Assert.Equal(new[] { 301, 401 }, possession.GetItemIdList().OrderBy(id => id));
            // The type filter comes from the master: 401 is equipment, 301 an ability.
            Assert.Equal(new[] { 401 }, possession.GetItemIdList(ItemModel.ItemType.Equipment));
            Assert.Equal(new[] { 301 }, possession.GetItemIdList(ItemModel.ItemType.Ability));

            Play.ResetSingletons();
            Assert.Equal(3, ItemPossession.Instance.GetItemCount(301));
            Assert.Equal(1, ItemPossession.Instance.GetItemCount(401));
        }

        [Fact]
        public void ProductsBuyLogAndGrant()
        {
            Play.Reset();
            BootItems();
            var products = ProductController.Instance;
            Assert.Equal(2, products.Get(4).itemDataList.Count);
            Assert.Null(products.Get(999));
            // A product never bought gives an empty last-buy day.
            Assert.Equal(string.Empty, products.GetLastBuyDay(1));

            // Buy grants at once or leaves items pending: product 1 adds 10 gems, product 5 puts
            // item 400 into possession, product 3 leaves item 300 pending with its product name as
            // comment.
            products.Buy(1);
            products.Buy(3);
            products.Buy(5);
            Assert.Equal(10, GemManager.Instance.Gems);
            Assert.Equal(1, ItemPossession.Instance.GetItemCount(400));
            var pending = ItemInventory.Instance.GetItemInventryList().Single();
            Assert.Equal(300, pending.itemId);
            Assert.Equal("One more life", pending.comment);
            Assert.Equal(1, products.GetTodayBuyCount(3));
            Assert.NotEqual(string.Empty, products.GetLastBuyDay(3));

            // 50 件を超えると古い順に落ちる
            for (int i = 0; i < 47; i++)
            {
                products.RegistLog(8);
            }
            Assert.Equal(1, products.GetTodayBuyCount(1));
            products.RegistLog(8);
            Assert.Equal(0, products.GetTodayBuyCount(1));
            Assert.Equal(50, StoredLogCount());

            Play.ResetSingletons();
            ProductController.Instance.Initialize();
            // The reloaded log holds 48 entries for product 8 and none for product 1.
            Assert.Equal(48, ProductController.Instance.GetTodayBuyCount(8));
            Assert.Equal(string.Empty, ProductController.Instance.GetLastBuyDay(1));
        }

        [Fact]
        public void ClearRegistListClearsLogInMemory()
        {
            Play.Reset();
            BootItems();
            var products = ProductController.Instance;
            products.Buy(2);
            products.Buy(2);
            products.ClearRegistList();
            Assert.Equal(0, products.GetTodayBuyCount(2));
            Assert.Equal(string.Empty, products.GetLastBuyDay(2));
            products.Buy(8);
            // The next save writes only the new entry, so the cleared entries are gone from
            // storage as well.
            Assert.Equal(1, StoredLogCount());
        }

        [Fact]
        public void LoginBonusOncePerDayAndWraps()
        {
            Play.Reset();
            BootItems();
            var dialogObject = new GameObject("LoginBonusDialog");
            var dialog = dialogObject.AddComponent<LoginBonusDialog>();
            var dayText = Child<Text>(dialogObject, "Day");
            var productText = Child<Text>(dialogObject, "Product");
            var productImage = Child<Image>(dialogObject, "Thumbnail");
            SetField(dialog, "dayText", dayText);
            SetField(dialog, "productText", productText);
            SetField(dialog, "productImage", productImage);
            // The dialog starts inactive so Check must open it.
            dialogObject.SetActive(false);
            var controller = new GameObject("LoginBonusController").AddComponent<LoginBonusController>();
            SetField(controller, "dialog", dialog);
            int done = 0;

            controller.Check(() => done++);
            Assert.True(dialog.IsActive());
            // The first check of the day opens the dialog and holds the callback until Close.
            Assert.Equal(0, done);
            Assert.Equal("1", dayText.text);
            Assert.Equal("Coinx100", productText.text);
            // Day 1 rewards product 2: its thumbnail text and sprite are shown and item 2 goes to
            // pending with its comment.
            Assert.Equal("2", productImage.sprite.name);
            var pending = ItemInventory.Instance.GetItemInventryList().Single();
            Assert.Equal(2, pending.itemId);
            Assert.Equal("A bag of coins", pending.comment);
            dialog.Close();
            Assert.False(dialog.IsActive());
            Assert.Equal(1, done);

            controller.Check(() => done++);
            // A second check on the same day runs the callback at once, with no dialog and no new
            // pending item.
            Assert.Equal(2, done);
            Assert.False(dialog.IsActive());
            Assert.Single(ItemInventory.Instance.GetItemInventryList());

            // 前の日までに 13 回受け取っていれば 13 % 7 = 6 で 7 日目
            PlayerPrefs.SetString("LastLoginBonusDay", "2000/01/01");
            PlayerPrefs.SetInt("LoginBonusIndex", 13);
            controller.Check(() => done++);
            Assert.Equal("7", dayText.text);
            Assert.Equal("Black Cat", productText.text);
            // The index advances to 14 and the day-7 reward, item 100, is added to pending.
            Assert.Equal(14, PlayerPrefs.GetInt("LoginBonusIndex"));
            Assert.Equal(100, ItemInventory.Instance.GetItemInventryList().Last().itemId);
            dialog.Close();
            Assert.Equal(3, done);
        }

        [Fact]
        public void ThumbnailsFromSheets()
        {
            Play.Reset();
            BootItems();
            var thumbnails = ItemThumbnailController.Instance;
            var resources = ResourceManager.Instance;
            Assert.Equal("gem", thumbnails.GetItemThumbnail(1).name);
            Assert.Equal("2", thumbnails.GetItemThumbnail(2).name);
            Assert.Null(thumbnails.GetItemThumbnail(9999));
            // Equipment thumbnails come from per-slot sheets, so items 400 and 401 resolve to the
            // same Sprite objects ResourceManager returns for those sheets.
            Assert.Same(resources.GetSprite("Sprites/Thumbnail/Equipment/EquipmentHatSheet", "hat"), thumbnails.GetItemThumbnail(400));
            Assert.Same(resources.GetSprite("Sprites/Thumbnail/Equipment/EquipmentNeckSheet", "scarf"), thumbnails.GetItemThumbnail(401));

            Assert.Equal("gem_pack", thumbnails.GetProductThumbnail(1).name);
            Assert.Equal("2", thumbnails.GetProductThumbnail(2).name);
            Assert.Null(thumbnails.GetProductThumbnail(999));
            // By product id the thumbnail of the product's item is returned: product 4 gives
            // starter_set, product 3 gives life.
            Assert.Equal("starter_set", thumbnails.GetItemThumbnailByProductId(4).name);
            Assert.Equal("life", thumbnails.GetItemThumbnailByProductId(3).name);

            Assert.Equal("Straw Hat", thumbnails.GetProductThumbnailText(5));
            Assert.Equal("Gemx10", thumbnails.GetProductThumbnailText(1));
            // Unknown ids give null sprites and empty text.
            Assert.Equal(string.Empty, thumbnails.GetProductThumbnailText(999));

            // マスターが使うサムネイルはすべてシートにある
            foreach (var item in MasterManager.Instance.Get<ItemMaster>().allList)
            {
                Assert.NotNull(thumbnails.GetItemThumbnail(item.id));
            }
            foreach (var product in MasterManager.Instance.Get<ProductMaster>().allList)
            {
                Assert.NotNull(thumbnails.GetProductThumbnail(product.productId));
                Assert.NotNull(thumbnails.GetItemThumbnailByProductId(product.productId));
            }
        }
    }
}
