/*
 * Loads TitleScene by name right after base initialization, so a scene with that name must be in
 * the build.
 */
using UnityEngine;

namespace Client.Game.Scene
{
    /// <summary>
    /// 最初のシーン。SceneBase が起動処理を終えたらタイトルへ進む
    /// </summary>
    public class BootScene : SceneBase
    {
        public override void Initialize()
        {
            base.Initialize();
            Application.LoadLevel("TitleScene");
        }
    }
}
