/*
 * Opens with the stage number and item count, shows only the buttons that may be used, and reports
 * one choice through the callback given to Show. OnClick checks a button's visibility again, so a
 * hidden choice is ignored and the dialog stays open, and the close button hides it without
 * calling the callback.
 */
using System;
using Client.Framework.Ad;
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.Dialog
{
    /// <summary>
    /// ステージ開始のダイアログ。普通に始める (Normal)、スピードアイテムで始める (Fast: アイテムがある時)、
    /// 動画を見て始める (MovieFast: 動画の間隔が 0 で動画が用意できている時) を選ぶ。閉じるボタンでは何も選ばない
    /// </summary>
    public class StageStartDialog : SystemBehaviour
    {
        public enum Result
        {
            Normal,
            Fast,
            MovieFast,
        }

        [SerializeField]
        private Text stageText;

        [SerializeField]
        private Text fastItemCountText;

        [SerializeField]
        private GameObject fastButton;

        [SerializeField]
        private GameObject movieFastButton;

        private Action<Result> onSelected;

        public void Show(int stage, int fastItemCount, Action<Result> onSelected)
        {
            this.onSelected = onSelected;
            stageText.text = "STAGE " + stage;
            fastItemCountText.text = "x" + fastItemCount;
            fastButton.SetActive(fastItemCount > 0);
            // The movie button needs the MovieInterval value, read with default 0, to be 0 and an
            // ad video ready when Show runs; it is not checked again later.
            movieFastButton.SetActive(PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString(), 0) == 0 && GameSingleton<AdVideoManager>.Instance.IsReady());
            SetActive(true);
        }

        //ボタンが押されたら (出ていないボタンは押せない)
        public void OnClick(Result result)
        {
            if ((result == Result.Fast && !fastButton.activeSelf) || (result == Result.MovieFast && !movieFastButton.activeSelf))
            {
                return;
            }
            // Hidden before the callback so that a handler that reopens the dialog is not undone.
            SetActive(false);
            onSelected(result);
        }

        //閉じるボタン
        public void OnClickClose()
        {
            SetActive(false);
        }
    }
}
