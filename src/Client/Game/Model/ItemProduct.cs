/*
 * Builds one product from the ProductMaster rows that share a productId. The constructor copies
 * the name, comment and thumbnail from the row it gets and adds that row as the first item, and
 * each later Add appends only the row's itemId and count.
 */
using System.Collections.Generic;
using Client.Game.Model.Master;

namespace Client.Game.Model
{
    /// <summary>
    /// 商品。名前、説明、サムネイルは最初の行から取り、以降の行はアイテムとして足す
    /// </summary>
    public class ItemProduct
    {
        public class ItemData
        {
            public int itemId;
            public int count;
        }

        public int productId;
        public string name;
        public string comment;
        public string thumbnail;
        public List<ItemData> itemDataList = new List<ItemData>();

        public ItemProduct(ProductModel model)
        {
            this.productId = model.productId;
            this.name = model.name;
            this.comment = model.comment;
            this.thumbnail = model.thumbnail;
            Add(model);
        }

        public void Add(ProductModel model)
        {
            itemDataList.Add(new ItemData { itemId = model.itemId, count = model.count });
        }
    }
}
