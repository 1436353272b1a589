using Client.Framework.Core;

namespace Client.Framework.Behaviours.UI
{
    /// <summary>
    /// 画面のボタン。SetActive で出し入れし、IsActive で出ているかを見る (AdVideoTimerButton, StageSelectScene)
    /// </summary>
    public class ButtonInteractObserver : SystemBehaviour
    {
    }
}
