/*
 * Finds a script variable by exact name; a missing name gives null, and a duplicated name gives
 * its first row.
 */
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// スクリプトの変数マスター
    /// </summary>
    public class ScriptVarMaster : MasterBase<ScriptVarModel>
    {
        public ScriptVarModel Get(string name)
        {
            return allList.Find(model => model.name == name);
        }
    }

    public class ScriptVarModel
    {
        public string name;
        public string value;
    }
}
