/*
 * Shows one login bonus entry. Show looks up the product for a bonus ID and index in
 * LoginBonusMaster, fills in the day, thumbnail text and image, and activates the dialog; Close
 * hides it and runs the stored callback.
 */
using System;
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Controller.Items;
using Client.Game.Model.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Dialog
{
    /// <summary>
    /// ログインボーナスのダイアログ。その日の商品を表示し、閉じるボタン (Close) で閉じてコールバックを呼ぶ
    /// </summary>
    public class LoginBonusDialog : SystemBehaviour
    {
        [SerializeField]
        Text dayText;

        [SerializeField]
        Text productText;

        [SerializeField]
        Image productImage;

        private Action onClosed;

        public void Show(int loginBonusId, int index, Action onClosed)
        {
            this.onClosed = onClosed;
            int productId = MasterManager.Instance.Get<LoginBonusMaster>().Get(loginBonusId, index).productId;
            // The index is zero-based, so index 0 shows day 1.
            dayText.text = (index + 1).ToString();
            productText.text = ItemThumbnailController.Instance.GetProductThumbnailText(productId);
            productImage.sprite = ItemThumbnailController.Instance.GetProductThumbnail(productId);
            SetActive(true);
        }

        public void Close()
        {
            SetActive(false);
            onClosed();
        }
    }
}
