/*
 * Caches one loaded master table per type. The first Get reads Resources/Masters/<type name>, and
 * later calls return the same object until Initialize clears the cache.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Dao
{
    /// <summary>
    /// マスターデータの管理。Get で初めて求められた時に Resources/Masters/(型名) の JSON を読む
    /// </summary>
    public class MasterManager : GameSingleton<MasterManager>
    {
        private const string MasterPath = "Masters/";

        private Dictionary<Type, IMaster> masterDict = new Dictionary<Type, IMaster>();

        // 読み込み済みのマスターを捨て、次の Get で読み直す
        public override void Initialize()
        {
            masterDict.Clear();
        }

        public T Get<T>() where T : IMaster, new()
        {
            IMaster master;
            if (!masterDict.TryGetValue(typeof(T), out master))
            {
                master = new T();
                // The text asset must exist, because Resources.Load gives null for a missing file
                // and .text is read from the result directly.
                master.Load(Resources.Load<TextAsset>(MasterPath + typeof(T).Name).text);
                // The table is stored only after Load returns, so a load that throws is attempted
                // again on the next Get.
                masterDict[typeof(T)] = master;
            }
            return (T)master;
        }
    }
}
