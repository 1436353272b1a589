using Client.Framework.Core;

namespace Client.Game.View.UI
{
    /// <summary>
    /// ステージ選択のメニュー (ユーザー ID とバージョンの表示、閉じるボタン)。StageSelectScene.OnClickMenu が開く
    /// </summary>
    public class StageSelectMenuContainer : SystemBehaviour
    {
        //閉じる (閉じるボタン、バックキー)
        public void OnCancel()
        {
            SetActive(false);
        }
    }
}
