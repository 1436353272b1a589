/*
 * Plain data for one pending item; the four-argument constructor sets every field except
 * createdAt, which stays null until the item is received.
 */
namespace Client.Game.Model
{
    /// <summary>
    /// 受取待ちのアイテム 1 件。受け取ると createdAt に受取日時が入り、履歴に移る (ItemInventory.Recieve)
    /// </summary>
    public class ItemInventoryModel
    {
        public int itemId;
        public int count;
        public string comment;
        public int periodDay;
        public string createdAt;

        public ItemInventoryModel()
        {
        }

        public ItemInventoryModel(int itemId, int count, string comment, int periodDay)
        {
            this.itemId = itemId;
            this.count = count;
            this.comment = comment;
            this.periodDay = periodDay;
        }
    }
}
