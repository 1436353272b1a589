/*
 * Fills as many text rows as there are products, hides the rest and keeps the list, so that a
 * pressed row's index becomes its productId for the buy callback. Buying does not close the
 * dialog; only OnClickClose hides it and calls the close callback.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    /// <summary>
    /// 課金の商品のダイアログ。一行に一つの商品 (押すと OnClickBuy(行)) と閉じるボタン
    /// </summary>
    public class PurchaseDialog : SystemBehaviour
    {
        [SerializeField]
        private List<Text> itemTextList;

        private List<PurchaserController.ItemData> itemList;
        private Action<string> onBuy;
        private Action onClosed;

        public void Show(List<PurchaserController.ItemData> itemList, Action<string> onBuy, Action onClosed)
        {
            this.itemList = itemList;
            this.onBuy = onBuy;
            this.onClosed = onClosed;
            for (int i = 0; i < itemTextList.Count; i++)
            {
                // Products beyond the number of rows are not shown; for example, 5 rows and 3
                // products show rows 0 to 2 and hide rows 3 and 4.
                itemTextList[i].gameObject.SetActive(i < itemList.Count);
                if (i < itemList.Count)
                {
                    itemTextList[i].text = "[" + itemList[i].name + "]";
                }
            }
            SetActive(true);
        }

        //商品が押されたら
        public void OnClickBuy(int index)
        {
            onBuy(itemList[index].productId);
        }

        //閉じるボタン
        public void OnClickClose()
        {
            SetActive(false);
            onClosed();
        }
    }
}
