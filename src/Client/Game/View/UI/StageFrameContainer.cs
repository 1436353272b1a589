/*
 * One stage frame. SetData fills it for a stage and always hides the forward mark, so SetForword
 * must come after SetData for the mark to show. A click passes the stored stage number to
 * onClicked.
 */
using System;
using Client.Framework.Core;
using Client.Game.Controller.Infection;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.UI
{
    /// <summary>
    /// ステージ選択の枠一つ (ステージ番号、スコア、結果、最前線の印)。押されたら onClicked にステージ番号を渡す
    /// </summary>
    public class StageFrameContainer : SystemBehaviour
    {
        [SerializeField]
        private Text stageText;

        [SerializeField]
        private Text scoreText;

        [SerializeField]
        private Text resultText;

        [SerializeField]
        private GameObject forwordMark;

        public Action<int> onClicked;

        private int stage;

        public void SetData(int stage, int score, StageInfo.Result result)
        {
            this.stage = stage;
            // 名前でどのステージの枠か分かるように
            gameObject.name = "Stage" + stage;
            stageText.text = stage.ToString();
            scoreText.text = score.ToString();
            // Only Clear shows any text; every other result leaves the field empty.
            resultText.text = result == StageInfo.Result.Clear ? "CLEAR" : string.Empty;
            forwordMark.SetActive(false);
        }

        public void SetForword()
        {
            forwordMark.SetActive(true);
        }

        //枠が押されたら
        public void OnClick()
        {
            // onClicked has no default, so it must be set before the frame can be clicked.
            onClicked(stage);
        }
    }
}
