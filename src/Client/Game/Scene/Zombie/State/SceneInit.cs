/*
 * Does nothing on start or destroy, so entering or leaving this ZombieScene state has no effect.
 */
using Client.Framework.Scene;
using Client.Framework.Sounds;
using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneInit : FSMState<ZombieScene>
	{
		public override void OnStart(object param)
		{
		}

		public override void OnDestroy()
		{

		}
	}
}
