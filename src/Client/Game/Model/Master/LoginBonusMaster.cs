/*
 * GetList returns every row of one bonus id in loaded order, not sorted by index. Get finds the
 * single row for an id and index and gives null when that row is missing.
 */
using System.Collections.Generic;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// ログインボーナスマスター。id ごとに index 0 から 1 日 1 行
    /// </summary>
    public class LoginBonusMaster : MasterBase<LoginBonusModel>
    {
        public List<LoginBonusModel> GetList(int loginBonusId)
        {
            return allList.FindAll(model => model.id == loginBonusId);
        }

        public LoginBonusModel Get(int loginBonusId, int index)
        {
            return allList.Find(model => model.id == loginBonusId && model.index == index);
        }
    }

    public class LoginBonusModel
    {
        public int id;
        public int index;
        public int productId;
    }
}
