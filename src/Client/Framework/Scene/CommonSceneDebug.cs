using Client.Framework.DebugSystem;

namespace Client.Framework.Scene
{
    /// <summary>
    /// シーンのデバッグメニューの共通部分。各シーンの XxxSceneDebug が SetupDebugMenu で項目を足す
    /// </summary>
    public class CommonSceneDebug : DebugMenuBase
    {
        protected override void SetupDebugMenu()
        {
        }
    }
}
