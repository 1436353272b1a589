/*
 * Gives the commands of one label as a new list sorted by index, so the loaded order does not
 * matter; an unknown label gives an empty list.
 */
using System.Collections.Generic;
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// スクリプトのコマンドマスター。label ごとに index 順に実行する
    /// </summary>
    public class ScriptCommandMaster : MasterBase<ScriptCommandModel>
    {
        public List<ScriptCommandModel> GetList(string label)
        {
            var list = allList.FindAll(model => model.label == label);
            // List.Sort is not stable, so rows with the same index may come back in either order.
            list.Sort((a, b) => a.index.CompareTo(b.index));
            return list;
        }
    }

    public class ScriptCommandModel
    {
        public string label;
        public int index;
        public string command;
        public string args;
    }
}
