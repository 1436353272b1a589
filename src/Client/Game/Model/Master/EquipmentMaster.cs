/*
 * Finds an equipment row by id with a linear scan of the loaded list; a missing id gives null, and
 * a duplicated id gives its first row.
 */
using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
    /// <summary>
    /// 装備マスター。id はアイテムの id
    /// </summary>
    public class EquipmentMaster : MasterBase<EquipmentModel>
    {
        public EquipmentModel Get(int id)
        {
            return allList.Find(model => model.id == id);
        }
    }

    public class EquipmentModel
    {
        public int id;
        // "Hat" か "Neck"
        public string equipmentType;
    }
}
