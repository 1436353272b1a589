/*
 * Loads a master table from a JSON array of rows into allList. IMaster lets MasterManager load any
 * table type through the same call.
 */
using System.Collections.Generic;
using LitJson;

namespace Client.Framework.Dao
{
    public interface IMaster
    {
        void Load(string json);
    }

    /// <summary>
    /// 行の配列の JSON を読むマスターの基底
    /// </summary>
    public class MasterBase<TModel> : IMaster
    {
        public List<TModel> allList = new List<TModel>();

        public void Load(string json)
        {
            // Replaces the whole list instead of appending to it.
            allList = JsonMapper.ToObject<List<TModel>>(json);
        }
    }
}
