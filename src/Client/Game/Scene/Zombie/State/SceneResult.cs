/*
 * On entering, the state records the stage, whether it was cleared and the play time. On a clear
 * it makes the next stage current, capped at StageInfo.MaxStage; otherwise it takes one life, but
 * only if the life count read at scene start is above 0. It then loads TelopData.nextScene with a
 * fade, and a param that is not a TelopData makes the cast throw.
 */
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Server;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Timer;
using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	/// <summary>
	/// 結果を記録して次のシーンへ。クリアなら今のステージを一つ進め、失敗ならライフを一つ使う
	/// </summary>
	public class SceneResult : FSMState<ZombieScene>
	{
		public override void OnStart(object param)
		{
			var telopData = (ZombieScene.TelopData)param;
			var clear = entity.clearFlag == 1;

			GameSingleton<StageProgressManager>.Instance.AddResult(entity.currentStage, clear, (int)entity.playTime);
			if(clear)
			{
				Singleton<StageInfo>.Instance.SetCurrentStage(Mathf.Min(entity.currentStage + 1, StageInfo.MaxStage));
			}
			else if(entity.currentLife > 0)
			{
				Singleton<LifeCountController>.Instance.AddLife(-1);
			}
			Debug.Log(string.Format("Result stage:{0} clear:{1} next:{2}", entity.currentStage, clear, telopData.nextScene));

			GameSingleton<SceneManager>.Instance.Load(telopData.nextScene, 0.25f, "ColorFadeTransition");
		}

		public override void OnDestroy()
		{
		}
	}
}
