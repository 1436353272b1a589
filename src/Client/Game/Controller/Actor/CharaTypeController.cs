/*
 * Keeps the indexes of obtained characters as a device-saved list; GettedCatIndex reads the list,
 * appends a new index and saves it back.
 */
using System.Collections.Generic;
using Client.Framework.Core;

namespace Client.Game.Controller.Actor
{
    /// <summary>
    /// 手に入れたキャラのインデックス。端末内に保存する
    /// </summary>
    public class CharaTypeController : Singleton<CharaTypeController>
    {
        private enum SaveKey
        {
            GettedCatIndexList,
        }

        public List<int> GetGettedCatIndexList()
        {
            return PlayerPrefsEx.GetList<int>(SaveKey.GettedCatIndexList.ToString());
        }

        public void GettedCatIndex(int index)
        {
            var list = GetGettedCatIndexList();
            // Duplicates are skipped, so each index appears once, in the order first obtained.
            if (list.Contains(index))
            {
                return;
            }
            list.Add(index);
            PlayerPrefsEx.SetList(SaveKey.GettedCatIndexList.ToString(), list);
        }
    }
}
