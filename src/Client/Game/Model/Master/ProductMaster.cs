/*
 * Returns all rows of one productId as a new list in loaded order, or an empty list for an unknown
 * id; ItemProduct takes its display fields from the first row.
 */
using System.Collections.Generic;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// 商品マスター。1 行が商品内の 1 アイテムで、同じ productId の行がひとつの商品になる
    /// </summary>
    public class ProductMaster : MasterBase<ProductModel>
    {
        public List<ProductModel> GetList(int productId)
        {
            return allList.FindAll(model => model.productId == productId);
        }
    }

    public class ProductModel
    {
        public int productId;
        public int itemId;
        public int count;
        public string name;
        public string comment;
        public string thumbnail;
    }
}
