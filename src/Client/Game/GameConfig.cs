/*
 * Static game settings: an app identifier and the enum whose member names are used as preference
 * keys.
 */
namespace Client.Game
{
    /// <summary>
    /// ゲームの設定
    /// </summary>
    public static class GameConfig
    {
        public static readonly string BundleId = "com.example.game";

        // PlayerPrefs のキー (名前をそのままキーにする)
        public enum SaveKey
        {
            /// <summary>
            /// Keys are made with ToString, so renaming a member changes its key and values saved
            /// under the old name are no longer found.
            /// </summary>
            StartUp,
            FirstInstallVersion,
            BloodEffectOff,
            Vibration,
            InputArrowType,
            NewStageProgress,
            FastItemCount,
            FastEnable,
            MovieInterval,
            CurrentPoint,
            OpenInfoDialog,
            RemoveAd,
            MaterForceUpdated,
            YoyakuPresent,
            BuiedCubeItem,
            BuiedBgItem,
            CurrentCubeSheetIndex,
            CurrentBackGroundIndex,
        }
    }
}
