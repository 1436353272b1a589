/*
 * Holds the item rows and finds one by id. Each ItemModel stores its kind as a string, which
 * GetItemType turns into the ItemType enum.
 */
using System;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// アイテムマスター
    /// </summary>
    public class ItemMaster : MasterBase<ItemModel>
    {
        // 無い id は null
        public ItemModel Get(int id)
        {
            return allList.Find(model => model.id == id);
        }
    }

    public class ItemModel
    {
        public enum ItemType
        {
            Gem,
            Coin,
            Chara,
            StartAbility,
            Ability,
            Equipment,
        }

        public int id;
        public string name;
        // ItemType の名前
        public string type;
        // Chara ではキャラのインデックス
        public string comment;
        public string thumbnail;

        public ItemType GetItemType()
        {
            // Enum.Parse throws for a null type or for a name outside ItemType, and matching is
            // case-sensitive: "Chara" works and "chara" throws.
            return (ItemType)Enum.Parse(typeof(ItemType), type);
        }
    }
}
