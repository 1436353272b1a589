/*
 * The timer restarts at 0 in each OnStart and grows by deltaTime on every update. At 2 seconds the
 * state calls ChangeState, and leaving the state hides the panel again.
 */
using Client.Framework.Scene;
using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	/// <summary>
	/// TelopData の title と mission を TelopTime 秒見せてから、同じ TelopData で nextState へ移る
	/// </summary>
	public class SceneTelop : FSMState<ZombieScene>
	{
		private const float TelopTime = 2f;

		private ZombieScene.TelopData telopData;
		private float time;

		public override void OnStart(object param)
		{
			telopData = (ZombieScene.TelopData)param;
			time = 0f;
			entity.telopTitleText.text = telopData.title;
			entity.telopMissionText.text = telopData.mission;
			entity.telopContainer.SetActive(true);
			Debug.Log(string.Format("[telop] {0} {1}", telopData.title, telopData.mission));
		}

		public override void OnUpdate()
		{
			time += Time.deltaTime;
			if(time < TelopTime)
			{
				return;
			}
			// The same TelopData is handed on so that the next state, such as SceneResult, can
			// read nextScene from it.
			entity.fsmController.ChangeState(telopData.nextState, telopData);
		}

		public override void OnDestroy()
		{
			entity.telopContainer.SetActive(false);
		}
	}
}
