/*
 * Runs the play phase of ZombieScene: each unpaused frame it updates the human actors and
 * classifies the game state. On a result it records score and stage progress, then moves the state
 * machine to Ending, or to Telop with data naming the next state and scene. Touch events toggle
 * wind-up, which replays the route log every 0.1 s while held, and set the view-all flag.
 */
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Framework.Scene;
using Client.Framework.Scripts;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.View.Common;
using Client.Framework.Native;
using Client.Game.Controller;
using Client.Framework.Sounds;
using Client.Framework.Localization;
using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneIdle : FSMState<ZombieScene>
	{
		private bool loaded = false;

		public override void OnStart(object param)
		{
			entity.menuContainer.SetActive(true);
		}

		/// <summary>
		/// Returns 2 when the final stage's goal is reached, 1 for a clear, -1 for a failure and 0
		/// to keep playing. The checks run in order, so on the last stage only the Bags tile
		/// matters, and an actor at the exit, a dead player or zero life fail the stage before a
		/// debug clear or the time-out check are looked at.
		/// </summary>
		int _IsGameState()
		{
			//最終ステージ
			if(entity.lastStage)
			{
				if(SceneSingleton<HumanActorManager>.Instance.inputActor.currentTile.flag.IsBit(TileDataProperty.Bags) == true)
				{
					return 2;
				}
				return 0;
			}

			//誰かが出口に到達した。
			if (SceneSingleton<HumanActorManager>.Instance.firstExitActor != null)
			{
				return -1;
			}

			//プレイヤーが死亡した。
			if(entity.routeController.playerDead)
			{
				return -1;
			}

			//ライフがなくなった。
			if(entity.currentLife <= 0)
			{
				return -1;
			}

			//デバッグでクリア
			if(entity.debugResult > 0){
				return 1;
			}

			//制限時間以内に終わらなかった
			if(entity.restTime <= 0f || SceneSingleton<HumanActorManager>.Instance.GetRestHumanCount() <= 0)
			{
				// When time runs out or no humans remain, the stage clears only if the black count
				// reached clearBlackCount.
				return SceneSingleton<HumanActorManager>.Instance.GetBlackCount() >= entity.clearBlackCount ? 1 : -1;
			}

			return 0;
		}

		public override void OnUpdate()
		{
			if(entity.pause){
				return;
			}

			SceneSingleton<HumanActorManager>.Instance.OnUpdate();

			var state = _IsGameState();
			if(state != 0)
			{
				var telopData = new ZombieScene.TelopData();

				telopData.nextState = ZombieScene.State.Result.ToString();

				entity.currentStage = Singleton<StageInfo>.Instance.GetCurrentStage();
				// Result 2 records 100 points and a clear, moves the forward stage on, and goes
				// straight to Ending without a telop.
				if(state == 2)
				{
					Singleton<StageInfo>.Instance.SetScore(entity.currentStage, 100);
					Singleton<StageInfo>.Instance.SetResult(entity.currentStage, StageInfo.Result.Clear);
					Singleton<StageInfo>.Instance.SetForwordStage(Singleton<StageInfo>.Instance.GetCurrentStage()+1);
					entity.fsmController.ChangeState(ZombieScene.State.Ending.ToString());
					return;
				}
				else if(state == 1)
				{
					entity.clearFlag = 1;
					entity.stageClearStatus = Singleton<StageInfo>.Instance.GetResult(entity.currentStage);
					// The score is the share of the first white count that became black, minus one
					// black, in integer math; e.g. 5 black and 8 white at the start give 100*4/8 =
					// 50, and a first white count of 0 gives 100.
					var zombieCount = (SceneSingleton<HumanActorManager>.Instance.GetBlackCount() - 1);
					var scoreValue = entity.firstWhiteCount == 0 ? 100 : (100 * zombieCount / entity.firstWhiteCount);
					telopData.telopType = ZombieScene.TelopData.TelopType.Infected;
					telopData.title = "Infected.";
					telopData.mission = GameSingleton<LocalizeManager>.Instance.GetText("MAIN_TELOP_RESULT_PER", scoreValue);

					Singleton<StageInfo>.Instance.SetScore(entity.currentStage, scoreValue);
					Singleton<StageInfo>.Instance.SetResult(entity.currentStage, StageInfo.Result.Clear);
					Debug.Log(string.Format("SetResult stage:{0} / reuslst:{1}", entity.currentStage, Singleton<StageInfo>.Instance.GetResult(entity.currentStage).ToString()));

					// Only a clear of the furthest reached stage can advance progress; replays of
					// earlier stages go on to ZombieScene.
					if(Singleton<StageInfo>.Instance.GetForwordStage() <= Singleton<StageInfo>.Instance.GetCurrentStage())
					{
						// When SetForwordStage returns true, the BGM stops and the ending scene
						// follows; otherwise, a next stage of 20 with an existing, never-cleared
						// StageSelectSceneStage20 script label goes to stage select.
						if (Singleton<StageInfo>.Instance.SetForwordStage(Singleton<StageInfo>.Instance.GetCurrentStage()+1))
						{
							GameSingleton<SoundManager>.Instance.StopBGM();
							telopData.nextScene = "EndingScene";
						}
						else if(Singleton<StageInfo>.Instance.GetCurrentStage() + 1 == 20 && SceneSingleton<ScriptEngine>.Instance.IsExistLabel("StageSelectSceneStage" + 20) && SceneSingleton<ScriptEngine>.Instance.GetClearFlagCount("StageSelectSceneStage" + 20) == 0)
						{
							telopData.nextScene = "StageSelectScene";
						}
						else
						{
							telopData.nextScene = "ZombieScene";
						}
					}
					else
					{
						telopData.nextScene = "ZombieScene";
					}
				}
				else
				{
					entity.clearFlag = 2;
					telopData.telopType = ZombieScene.TelopData.TelopType.Failed;
 					telopData.title = "Failed.";
					telopData.mission = string.Empty;
					if(Singleton<StageInfo>.Instance.GetForwordStage() <= Singleton<StageInfo>.Instance.GetCurrentStage())
					{
						telopData.nextScene = "ZombieScene";
					}
					else
					{
						telopData.nextScene = "ZombieScene";
					}
				}

				// Telop receives telopData, which tells it to continue to the Result state.
				entity.fsmController.ChangeState(ZombieScene.State.Telop.ToString(), telopData);
			}

			// Holding wind-up calls WindUpRouteLog each time the timer passes 0.1 s; the early
			// return only ends this frame's update.
			if(entity.onWindUpPress)
			{
				entity.windUpInterval  += Time.deltaTime;
				if(entity.windUpInterval <= 0.1f){
					return;
				}
				entity.windUpInterval = 0f;
				entity.routeController.WindUpRouteLog();
			}
		}

		public override void OnDestroy()
		{

		}

		public override void OnTouched(int type, int value)
		{
			// Type 0 is the wind-up press: value 1 means held, which is also passed to
			// HumanActorManager and hides the slide arrows until release.
			if (type == 0)
			{
				entity.onWindUpPress = value == 1;
				SceneSingleton<HumanActorManager>.Instance.windUp = entity.onWindUpPress;
				SceneSingleton<SlideArrowContainer>.Instance.SetActive(!entity.onWindUpPress);
			}
			else if (type == 1)
			{
				// Type 1 copies the view toggle's pressed state into onViewAll.
				entity.onViewAll = entity.viewToggle.pressed;
			}
			else if(type == 2)
			{
			}
		}
	}
}
