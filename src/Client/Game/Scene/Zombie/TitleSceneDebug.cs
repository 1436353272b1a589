/*
 * Extends the common debug menu with three buttons: one clears stage progress and reloads
 * BootScene, one opens StageSelectScene, and one deletes all PlayerPrefsEx data without reloading.
 */
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Game.Controller.Infection;

namespace Client.Game.Scene.Zombie
{
	public class TitleSceneDebug : CommonSceneDebug
	{
		protected override void SetupDebugMenu()
		{
			base.SetupDebugMenu();
			AddButton("進捗Reset", () =>
			{
				Singleton<StageInfo>.Instance.DebugClear();
				GameSingleton<SceneManager>.Instance.Load("BootScene", 0.25f, "ColorFadeTransition");
			});
			AddButton("StageSelect", () =>
			{
				GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
			});
			AddButton("データリセット", () =>
			{
				PlayerPrefsEx.DeleteAll();
			});
		}
	}
}
