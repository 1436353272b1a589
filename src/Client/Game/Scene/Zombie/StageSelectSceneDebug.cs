/*
 * Adds stage-select entries to the common debug menu. Two input fields set the point count or the
 * unlocked stage and then reload this scene. Three buttons reset saved flags, stage data or the
 * master update flag and then restart from BootScene.
 */
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Ad;
using Client.Framework.Core;
using Client.Framework.Sounds;
using Client.Game.Scene;
using Client.Game.Controller.Infection;
using Client.Framework.Scene;
using Client.Game.Scene.Zombie;
namespace Client.Game.Scene.Zombie
{
	public class StageSelectSceneDebug : CommonSceneDebug
	{
		protected override void SetupDebugMenu()
		{
			base.SetupDebugMenu();
			//ポイントの変更
			AddInputField("ポイント",(input) =>
			{
				// Input that is not a number makes int.Parse throw, so nothing is saved and the
				// scene is not reloaded.
				int point = int.Parse(input);
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentPoint.ToString(),point,true);
				GameSingleton<SceneManager>.Instance.Load("StageSelectScene",0.25f,"ColorFadeTransition");
			});
			//現在のステージ変更
			AddInputField("forwardStage",(input) =>
			{
				int forwardStage = int.Parse(input);
				PlayerPrefsEx.SetInt("ForwordStage",forwardStage,true);
				StageInfo.Instance.SetCurrentStage(forwardStage);
				// The entered stage is also made current and marked Open before the scene reloads.
				StageInfo.Instance.SetResult(forwardStage,StageInfo.Result.Open);
				GameSingleton<SceneManager>.Instance.Load("StageSelectScene",0.25f,"ColorFadeTransition");
			});
			AddButton("チュートリReset",() =>
			{
				// These two keys are set to 0 before the game restarts from BootScene.
				PlayerPrefsEx.SetInt("GameSceneStage6",0,true);
				PlayerPrefsEx.SetInt("StageSelectSceneStage15",0,true);
				GameSingleton<SceneManager>.Instance.Load("BootScene",0.25f,"ColorFadeTransition");
			});
			AddButton("StageReset",() =>
			{
				StageInfo.Instance.DebugClear();
				GameSingleton<SceneManager>.Instance.Load("BootScene",0.25f,"ColorFadeTransition");
			});
			AddButton("MasterReload",() =>
			{
				PlayerPrefsEx.SetInt("MaterForceUpdated",0,true);
				GameSingleton<SceneManager>.Instance.Load("BootScene",0.25f,"ColorFadeTransition");
			});
		}
	}
}
