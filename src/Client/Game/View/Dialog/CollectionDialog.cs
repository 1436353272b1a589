/*
 * Rebuilds the text on every Show. It goes over every item master row in loaded order, keeps only
 * the Chara rows and looks up the number in each row's comment in the owned index list. Each row
 * adds its name or ??? to the list and bumps the count on a match. OnClickClose hides the dialog
 * and calls the callback given to Show.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Controller.Actor;
using Client.Game.Model.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    /// <summary>
    /// コレクション。キャラ (アイテムマスターの Chara、comment がインデックス) を並べ、手に入れた物は名前、まだの物は ??? を出す
    /// </summary>
    public class CollectionDialog : SystemBehaviour
    {
        [SerializeField]
        private Text listText;

        [SerializeField]
        private Text countText;

        private Action onClosed;

        public void Show(Action onClosed)
        {
            this.onClosed = onClosed;
            var gettedList = CharaTypeController.Instance.GetGettedCatIndexList();
            var lines = new List<string>();
            int count = 0;
            foreach (var model in MasterManager.Instance.Get<ItemMaster>().allList)
            {
                if (model.GetItemType() != ItemModel.ItemType.Chara)
                {
                    continue;
                }
                // int.Parse throws if a Chara row's comment is not a whole number.
                bool getted = gettedList.Contains(int.Parse(model.comment));
                lines.Add(getted ? model.name : "???");
                if (getted)
                {
                    count++;
                }
            }
            listText.text = string.Join("\n", lines.ToArray());
            // For example, 3 owned out of 10 Chara rows shows "3/10".
            countText.text = count + "/" + lines.Count;
            SetActive(true);
        }

        //閉じるボタン
        public void OnClickClose()
        {
            SetActive(false);
            onClosed();
        }
    }
}
