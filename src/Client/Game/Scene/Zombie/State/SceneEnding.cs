/*
 * Plays the ending: it freezes play, fades out, waits 3 s, restyles the scenario panel as black
 * text on white, then shows SCENARIO_ENDING0, SCENARIO_ENDING1 and onward, one per touch, fading
 * each in and out over 2 s. The first missing or empty text loads TitleScene. entity.step drives
 * the sequence, and scenarioIndex counts the texts shown.
 */
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Framework.Localization;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Game.Controller.Infection;
using UnityEngine;

namespace Client.Game.Scene.Zombie.State
{
	public class SceneEnding : FSMState<ZombieScene>
	{
		private int scenarioIndex = 0;

		public override void OnStart(object param)
		{
			// Resets the shared step and timer fields and sets entity.pause, which
			// SceneIdle.OnUpdate checks before doing anything.
			entity.step = 0;
			entity.pause = true;
			entity.time = 0f;

			GameSingleton<SoundManager>.Instance.PlaySE("se4_escape", 0);

			GameSingleton<SceneManager>.Instance.FadeOut(0.25f, "ColorFadeTransition");
		}

		public override void OnUpdate()
		{
			switch(entity.step)
			{
			case 0:
				{
					entity.time += Time.deltaTime;
					if(entity.time < 3f){
						return;
					}
					entity.step++;
					break;
				}
			case 1:
				if(GameSingleton<SceneManager>.Instance.IsFading())
				{
					return;
				}
				entity.menuContainer.SetActive(false);
				entity.timerText.gameObject.SetActive(false);
				entity.scenarioContainer.SetTextColor(Color.black);
				entity.scenarioContainer.SetBackColor(Color.white);
				entity.scenarioContainer.SetBg(null);
				entity.step++;
				break;
			case 2:
				{
					if(GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					// scenarioIndex grows after each lookup, so each pass asks for the next
					// numbered key.
					var text = GameSingleton<LocalizeManager>.Instance.GetText(string.Format("SCENARIO_ENDING{0}", scenarioIndex++));
					if(string.IsNullOrEmpty(text))
					{
						entity.scenarioContainer.SetText(string.Empty);
						GameSingleton<SceneManager>.Instance.Load("TitleScene", 0.25f, "ColorFadeTransition");
					}
					else
					{
						entity.scenarioContainer.SetText(text);
						GameSingleton<SceneManager>.Instance.FadeIn(2f, "ColorFadeTransition");
						entity.step++;
					}
				}
				break;
			case 3:
				{
					if (GameSingleton<SceneManager>.Instance.IsFading())
					{
						return;
					}

					// Any touch after the fade-in fades the text out and returns to step 2 for the
					// next one.
					if(GameSingleton<InputManager>.Instance.touchCount > 0)
					{
						GameSingleton<SceneManager>.Instance.FadeOut(2f, "ColorFadeTransition");
						entity.step = 2;
					}
				}
				break;
			}
		}

		public override void OnDestroy()
		{

		}

		public override void OnTouched(int type, int value)
		{

		}
	}
}
