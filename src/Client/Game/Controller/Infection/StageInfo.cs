/*
 * Keeps stage progress in device-saved ints: the current stage, the furthest stage reached and,
 * for each stage, a score and a Result. The per-stage keys have the stage number appended, such as
 * StageScore3.
 */
using System.Collections.Generic;
using Client.Framework.Core;

namespace Client.Game.Controller.Infection
{
    /// <summary>
    /// ステージの進み具合 (現在のステージ、最前線のステージ、ステージごとのスコアと結果)
    /// </summary>
    public class StageInfo : Singleton<StageInfo>
    {
        /// <summary>
        /// Caps the furthest stage in SetForwordStage and bounds the loop in DebugClear.
        /// </summary>
        public const int MaxStage = 20;

        // 以前のバージョンの最終ステージ
        public static List<int> UpdateStageList = new List<int> { 10, 15 };

        /// <summary>
        /// Stored as its int value: None 0, Open 1, Clear 2.
        /// </summary>
        public enum Result
        {
            None,
            Open,
            Clear,
        }

        private const string CurrentStageKey = "CurrentStage";
        private const string ForwordStageKey = "ForwordStage";
        private const string ScoreKey = "StageScore";
        private const string ResultKey = "StageResult";

        public int GetCurrentStage()
        {
            return PlayerPrefsEx.GetInt(CurrentStageKey);
        }

        public void SetCurrentStage(int stage)
        {
            PlayerPrefsEx.SetInt(CurrentStageKey, stage, true);
        }

        public int GetForwordStage()
        {
            return PlayerPrefsEx.GetInt(ForwordStageKey);
        }

        /// <summary>
        /// 最前線のステージを保存する。MaxStage を超えたら MaxStage のままで true (全ステージクリア) を返す
        /// </summary>
        public bool SetForwordStage(int stage)
        {
            // Example: 21 stores 20 and returns true, while 20 stores 20 and returns false.
            bool allCleared = stage > MaxStage;
            PlayerPrefsEx.SetInt(ForwordStageKey, allCleared ? MaxStage : stage, true);
            return allCleared;
        }

        public int GetScore(int stage)
        {
            return PlayerPrefsEx.GetInt(ScoreKey + stage);
        }

        public void SetScore(int stage, int score)
        {
            PlayerPrefsEx.SetInt(ScoreKey + stage, score, true);
        }

        public Result GetResult(int stage)
        {
            return (Result)PlayerPrefsEx.GetInt(ResultKey + stage);
        }

        public void SetResult(int stage, Result result)
        {
            PlayerPrefsEx.SetInt(ResultKey + stage, (int)result, true);
        }

        public void DebugClear()
        {
            PlayerPrefsEx.SetInt(CurrentStageKey, 0);
            PlayerPrefsEx.SetInt(ForwordStageKey, 0);
            // Stages 1 through MaxStage are reset; the current and furthest stage go to 0.
            for (int stage = 1; stage <= MaxStage; stage++)
            {
                PlayerPrefsEx.SetInt(ScoreKey + stage, 0);
                PlayerPrefsEx.SetInt(ResultKey + stage, (int)Result.None, true);
            }
        }
    }
}
