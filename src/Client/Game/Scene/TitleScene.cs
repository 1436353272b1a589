/*
 * Runs the title screen: Initialize lays out a row of boxes and dolls, hooks the Android back key
 * and loads sound, then OnUpdate drives a step counter through the scrolling loop, the
 * start-button fall animation, an opening caption and the load of OpeningScene. _Move and _Fall
 * share the box lists, fallHeightList and the interval timer, and _Fall sets once, which OnUpdate
 * polls to leave the fall steps. The pause flag and closeInterval stop the quit dialog and the
 * debug menu from letting the same tap start the game. OnClickMenu handles the menu buttons,
 * including the blood toggle, the present code and the debug reset.
 */
using Client.Framework.Scene;
using Client.Framework.Analitics;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using Client.Game.Scene.Zombie;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Client.Framework.Localization;
using Client.Framework.Native;
using Client.Game.Controller.Infection;
using Client.Framework.Sounds;
using Client.Framework.Ad;
using Client.Framework.Behaviours;
using Client.Framework.Vender;
using Client.Framework.Pools;
using Client.Framework.InputDevice;

namespace Client.Game.Scene
{
	public class TitleScene : SceneBase
	{
		[SerializeField] private Camera camera;
		[SerializeField] private GameObject boxPrefab;
		[SerializeField] private GameObject dollPrefab;
		[SerializeField] private List<Material> materialList;
		[SerializeField] private Transform blockRoot;
		[SerializeField] private Transform doolRoot;
		[SerializeField] private GameObject debugMenuButton;
		[SerializeField] private GameObject debugMenu;
		[SerializeField] private GameObject startButton;
		[SerializeField] private GameObject titleText;
		[SerializeField] private GameObject touchText;
		[SerializeField] private GameObject openingBg;
		[SerializeField] private Text openingText;
		[SerializeField] private Text menuLanguage;
		[SerializeField] private Text menuBloodText;
		[SerializeField] private GameObject menuPresent;
		[SerializeField] private GameObject menuDebugReset;

		/// <summary>
		/// Title flow step used by OnUpdate: 0 waits for start, 1 and 2 run the fall, 4 shows the
		/// opening caption, 5 counts down to OpeningScene, and 6 has no case, so nothing further
		/// happens.
		/// </summary>
		private int step = 0;
		/// <summary>
		/// Seconds timer shared by _Fall's 0.25 s ticks and step 5's 3 s wait; step 4 zeroes it
		/// before step 5 reuses it.
		/// </summary>
		private float interval = 0f;
		/// <summary>
		/// Index into the z-sorted box list up to which boxes are dropping; _Fall raises it by one
		/// each tick and clamps it to the last index.
		/// </summary>
		private int fallIndex = 0;
		/// <summary>
		/// Scroll speed in local units per second toward negative z, used by both _Move and _Fall.
		/// </summary>
		private float addSpeed = 1.0f;
		private float targetInterval = 0f;
		/// <summary>
		/// Set by _Fall on the first tick where the current falling box is at z &gt;= 0; that tick
		/// starts the scene change, and OnUpdate moves to step 4 once fading ends.
		/// </summary>
		private bool once = false;
		/// <summary>
		/// While true, OnUpdate returns at once, freezing the title while the quit dialog is open.
		/// </summary>
		private bool pause = false;
		/// <summary>
		/// Widens both spawn ranges and shifts _Move's recycle edge; at 0 the rows span z 15 to -8
		/// and 5 to -5.
		/// </summary>
		private int movie = 0;
		private bool clickStartButton = false;
		/// <summary>
		/// Seconds left during which step 0 ignores the start button; set to 1 after the quit
		/// dialog or the debug menu closes, so that tap cannot also start the game.
		/// </summary>
		private float closeInterval = 0f;
		/// <summary>
		/// Sound effect names loaded in Initialize and registered once resources finish loading.
		/// </summary>
		private string[] seList = new string[] {
			"se2_dead1",
			"horror_pianochord1",
		};

		private List<GameObject> whiteBoxList = new List<GameObject>();
		private List<GameObject> blackBoxList = new List<GameObject>();
		private List<GameObject> whiteDoolList = new List<GameObject>();
		private List<GameObject> blackDoolList = new List<GameObject>();
		/// <summary>
		/// Per-slot drop speed for boxes, indexed by position in the z-sorted order _Fall builds
		/// each frame; one entry is added per box, so it matches blackBoxList in length.
		/// </summary>
		private List<float> fallHeightList = new List<float>();
		/// <summary>
		/// Accumulated drop speed per falling doll, kept parallel to fallDoolList because both are
		/// added to together.
		/// </summary>
		private List<float> fallDollHeightList = new List<float>();
		private List<GameObject> fallDoolList = new List<GameObject>();

		public void OnPlayButtonClick()
		{
			// Only records the click; step 0 of OnUpdate decides whether it may start the game.
			clickStartButton = true;
		}

		public override void Initialize()
		{
			Debug.Log("TitleScene.Initalize");
			GameSingleton<GoogleAnaliticsManager>.Instance.LogScreen("TitleScene");

			Screen.fullScreen = true;
			Client.Framwork.Behaviour.SpriteAnimation.ClearSpriteCache();

			// Builds the key for the current language's display name, e.g. a short code en gives
			// UI_LANGUAGE_EN, and shows it after the localized label.
			var currentLang = "UI_LANGUAGE_" + GameSingleton<LocalizeManager>.Instance.GetCurrentShortLang().ToUpper();
			menuLanguage.text = GameSingleton<LocalizeManager>.Instance.GetText("UI_LANGUAGE") + " : " + GameSingleton<LocalizeManager>.Instance.GetText(currentLang);

			// A stored BloodEffectOff of 0, which is also the default, shows the blood setting as
			// ON.
			_UpdateBlood(PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0));

			// The present entry is hidden once the YoyakuPresent key holds its own name, which
			// OnClickMenu writes after a valid code.
			if(PlayerPrefsEx.GetString(GameConfig.SaveKey.YoyakuPresent.ToString()) == GameConfig.SaveKey.YoyakuPresent.ToString())
			{
				menuPresent.SetActive(false);
			}

			// The progress-reset item is shown only in debug builds.
			menuDebugReset.SetActive(false);
			if (Debug.isDebugBuild)
			{
				menuDebugReset.SetActive(true);
			}

			// A stage of 0 means no progress yet, so both the forward stage and the current stage
			// start at 1.
			if(Singleton<StageInfo>.Instance.GetCurrentStage() == 0)
			{
				Singleton<StageInfo>.Instance.SetForwordStage(1);
				Singleton<StageInfo>.Instance.SetCurrentStage(1);
			}

			// Back key: it is ignored while any dialog is open; otherwise the title pauses for a
			// yes/no dialog, result 1 quits, and any other answer resumes with a 1 s start-button
			// lockout.
			SceneSingleton<AndroidBackKey>.Instance.Set(()=>
			{
				if (SceneSingleton<DialogManager>.Instance.IsActive())
				{
					return;
				}

				pause = true;
				SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, "アプリを終了しますか？", (result)=>
				{
					if (result == 1)
					{
						Application.Quit();
					}
					closeInterval = 1f;
					pause = false;
				});
			});

			// offset stays 0, so offset < 0 is false and every box goes to blackBoxList; with
			// movie 0 the loop places 24 boxes at z 15 down to -8, one unit apart, each with a
			// zero drop speed.
			float offset = 0;
			// 上段
			for(int i = 15 + movie; i >= (-8 - movie); i--)
			{
				var item = SceneSingleton<ObjectPool>.Instance.CreateGameObject(boxPrefab);
				item.transform.SetParent(blockRoot);
				item.transform.localPosition = new Vector3(offset, 0.1f, i);
				if(offset < 0)
				{
					whiteBoxList.Add(item);
				}
				else
				{
					blackBoxList.Add(item);
				}
				fallHeightList.Add(0f);
			}
			// 下段
			for (int i = 5 + movie; i >= (-5 - movie); i--)
			{
				// With movie 0 this spawns 11 dolls at z 5 to -5, all into blackDoolList.
				var item = SceneSingleton<ObjectPool>.Instance.CreateGameObject(dollPrefab);
				var mesh = item.GetComponentInChildren<SkinnedMeshRenderer>();
				// For a non-negative roll, modulo 3 picks one of the first three materials.
				mesh.material = materialList[AMath.Rand(0, 100)%3];
				item.transform.SetParent(doolRoot);
				item.transform.localPosition = new Vector3(offset, 0.5f, i);
				blackDoolList.Add(item);
			}


			// Sound is loaded here, but the clips are registered and the BGM started only in the
			// ResourcesLoaded callback, after which the scene fades in.
			GameSingleton<AdMob>.Instance.ShowBanner(false);
			GameSingleton<SoundManager>.Instance.Initialize();
			GameSingleton<SoundManager>.Instance.LoadSE(seList);
			GameSingleton<SoundManager>.Instance.LoadBGM("death_sound1");

			GameSingleton<ResourceManager>.Instance.ResourcesLoaded(() =>
			{
				GameSingleton<SoundManager>.Instance.SetSE(seList);
				GameSingleton<SoundManager>.Instance.SetBGM("death_sound1");
				GameSingleton<SoundManager>.Instance.PlayBGM("death_sound1");

				foreach (var doll in blackDoolList)
				{
					var animator = doll.GetComponentInChildren<AnimationObserver>();
					// Each doll starts walking after its own random delay of 0 to 0.3 s, so the
					// row does not move in lockstep.
					CoroutineCommon.CallWaitForSeconds(AMath.FRand(0.0f, 0.3f), () =>
					{
						animator.Play("walk");
					});
				}

				GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
			});
		}

		private void _UpdateBlood(int bloodoff)
		{
			// bloodoff 0 formats the text with ON, and any other value formats it with OFF.
			string message = string.Format(GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_BLOOD", (bloodoff == 0)?"ON":"OFF"));
			menuBloodText.text = message;
		}

		public override void OnUpdate()
		{
			// The pause flag set by the back-key dialog freezes every step, including the scroll
			// and the timers.
			if(pause){
				return;
			}

			var target = GameSingleton<InputManager>.Instance.GetTouchGameObject(null);
			
			switch(step)
			{
				case 0:
					{
						// 動かす.
						_Move(blackBoxList);

						// closeInterval counts down to 0 and stays clamped there.
						closeInterval -= Time.deltaTime;
						if(closeInterval <= 0f){
							closeInterval = 0f;
						}
						// Starting needs a recorded click, the debug menu closed, no dialog open
						// and the lockout expired; clickStartButton is never cleared, so a blocked
						// click starts the game as soon as these hold.
						if(clickStartButton && !debugMenu.activeSelf && !SceneSingleton<DialogManager>.Instance.IsActive() && !debugMenu.activeSelf && closeInterval <= 0f)
						{
							GameSingleton<SoundManager>.Instance.PlaySE("horror_pianochord1", 0);


							step = 1;

							// Resets the saved player selection to 0 before the fall begins.
							PlayerPrefsEx.SetInt(ZombieScene.SaveKey.SelectPlayer.ToString(), 0);
						}

						break;
					}
				case 1:
					{
						// _Fall keeps scrolling and drops boxes and dolls; it sets once and starts
						// the fade or scene load, and the step advances only after that fade ends.
						_Fall(blackBoxList, blackDoolList);

						if(once && !GameSingleton<SceneManager>.Instance.IsFading())
						{
							step = 4;
						}
						break;
					}
				case 2:
					{
						_Fall(blackBoxList, blackDoolList);

						if (once && !GameSingleton<SceneManager>.Instance.IsFading())
						{
							step = 4;
						}
						break;
					}
				case 4:
					{
						// The back-key handler is removed once the game start is under way.
						SceneSingleton<AndroidBackKey>.Instance.Reset();

						// Waits for the fade started by _Fall to finish before swapping the title
						// UI for the opening caption and fading back in.
						if (!GameSingleton<SceneManager>.Instance.IsFading())
						{
							startButton.SetActive(false);
							titleText.SetActive(false);
							touchText.SetActive(false);
							openingBg.SetActive(true);
							openingText.text = GameSingleton<LocalizeManager>.Instance.GetText("TITLE_OPENING");
							GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");
							interval = 0f;
							step = 5;
						}

						break;
					}
				case 5:
					{
						interval += Time.deltaTime;
						// After 3 s of caption the step moves past 5, so Load is called only once.
						if(interval >= 3.0f)
						{
							GameSingleton<SceneManager>.Instance.Load("OpeningScene", 1.0f, "ColorFadeTransition");
							step++;
						}

						break;
					}
			}
		}

		/// <summary>
		/// Scrolls each box toward negative z and recycles one box that reached the back edge to
		/// one unit past the frontmost box, giving an endless belt. posZMax starts at 0, so only
		/// positive z counts, and if several boxes pass the edge in one frame only the last in list
		/// order moves. Example: on the first frame the box near z -8 is already past -7 and jumps
		/// to about 15 + 1 = 16.
		/// </summary>
		private void _Move(List<GameObject> boxList)
		{
			var posZMax = 0f;
			GameObject posZMaxObj = null;
			foreach (var box in boxList)
			{
				box.transform.localPosition = new Vector3(box.transform.localPosition.x, 0.1f, box.transform.localPosition.z - addSpeed * Time.deltaTime);
				if (box.transform.localPosition.z > posZMax)
				{
					posZMax = box.transform.localPosition.z;
				}
				if(box.transform.localPosition.z <= (-7f - movie))
				{
					posZMaxObj = box;
				}
			}

			if(posZMaxObj != null)
			{
				posZMaxObj.transform.localPosition = new Vector3(posZMaxObj.transform.localPosition.x, 0.1f, posZMax+1.0f);
			}
		}

		/// <summary>
		/// Every 0.25 s fallIndex advances, and the boxes at sorted indices 0 to fallIndex, the
		/// ones farthest back, gain downward speed and accelerate as they sink. Dolls at or behind
		/// the current box's z join fallDoolList once and get the fall animator flag. The first
		/// tick whose box is at z &gt;= 0 stops the BGM and either fades out (stage 1 or lower) or
		/// loads StageSelectScene.
		/// </summary>
		private void _Fall(List<GameObject> boxList, List<GameObject> dollList)
		{
			// Sorted ascending by z each frame, so index 0 is the box farthest back and the
			// fallHeightList slots follow this order.
			var infectedList = boxList.OrderBy(obj => obj.transform.localPosition.z).ToList();
			interval += Time.deltaTime;
			if (interval > 0.25f)
			{
				interval = 0f;
				fallIndex++;

				// Clamping keeps fallIndex a valid index once every box is falling.
				if(boxList.Count <= fallIndex)
				{
					fallIndex = boxList.Count - 1;
				}

				var targetPosZ = infectedList[fallIndex].transform.localPosition.z;
				if(targetPosZ >= 0f && !once)
				{
					once = true;
					// ゲーム開始.
					GameSingleton<SoundManager>.Instance.FadeOutBGM(1.0f);
					GameSingleton<SoundManager>.Instance.StopBGM();

					if(Singleton<StageInfo>.Instance.GetCurrentStage() <= 1)
					{
						GameSingleton<SceneManager>.Instance.FadeOut(0.5f, "ColorFadeTransition");
					}
					else
					{
						GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
					}
				}

				foreach (var dool in dollList)
				{
					if (dool.transform.localPosition.z <= targetPosZ && !fallDoolList.Contains(dool))
					{
						fallDollHeightList.Add(0f);
						fallDoolList.Add(dool);

						var animator = dool.GetComponentInChildren<AnimationObserver>();

						animator.animator.SetBool("fall", true);
					}
				}
			}
			var posZMax = 0f;
			GameObject posZMaxObj = null;
		
			for(var i=0; i < infectedList.Count; ++i)
			{
				var box = infectedList[i];

				// Only boxes up to fallIndex accelerate; e.g. at 60 fps a slot gains about -0.0017
				// per frame, and the box moves by the running sum each frame.
				var height = i <= fallIndex ? -0.1f*Time.deltaTime : 0f;
				fallHeightList[i] += height;
				box.transform.localPosition = new Vector3(box.transform.localPosition.x, box.transform.localPosition.y + fallHeightList[i], box.transform.localPosition.z - addSpeed * Time.deltaTime);
				if (box.transform.localPosition.z > posZMax)
				{
					posZMax = box.transform.localPosition.z;
				}
				// The recycle edge here is -17 rather than _Move's -7, and the recycled box is
				// reset to y 0, one unit past the frontmost box.
				if (box.transform.localPosition.z <= -17f)
				{
					posZMaxObj = box;
				}
			}

			var dollOffset = -0.075f;
			for (var i = 0; i < fallDoolList.Count; ++i)
			{
				fallDollHeightList[i] += dollOffset * Time.deltaTime;
				var item = fallDoolList[i];
				item.transform.localPosition += new Vector3(0f, fallDollHeightList[i], 0);

				// Tilt follows the drop speed; e.g. a speed of -0.01 gives -10 degrees about x.
				item.transform.localRotation = Quaternion.Euler(new Vector3(fallDollHeightList[i] * 1000f, 0f, 0f));
			}
			if (posZMaxObj != null)
			{
				posZMaxObj.transform.localPosition = new Vector3(posZMaxObj.transform.localPosition.x, 0f, posZMax + 1.0f);
			}
		}
		
		/// <summary>
		/// Handles menu buttons by index: 0 opens the debug menu, 1 loads StageSelectScene, 2 does
		/// nothing, 3 toggles blood, 4 asks for the present code, 7 closes the debug menu, and 100
		/// resets progress and reloads the title.
		/// </summary>
		public void OnClickMenu(int index)
		{
			if(index == 0)
			{
				debugMenu.SetActive(true);
				startButton.SetActive(false);
			}
			else if(index == 1)
			{
				//stageSelect
				GameSingleton<SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
			}
			else if(index == 2)
			{
				//menu

			}
			else if(index == 3)
			{
				//bloodOff
				var flag = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0);
				// The stored flag flips between 0 and 1, and the label is refreshed to match.
				if(flag == 0)
				{
					flag = 1;
				}
				else
				{
					flag = 0;
				}
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), flag);
				_UpdateBlood(flag);
			}
			else if(index == 4)
			{
				//present
				if (SceneSingleton<DialogManager>.Instance.IsActive())
				{
					// No second dialog is opened while one is showing.
					return;
				}

				SceneSingleton<DialogManager>.Instance.ShowInputDialog(GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_PRESENT_INPUT"), string.Empty, (result, text)=>
				{
					if(result == 1)
					{
						// A matching code adds 5 to FastItemCount and marks the present as taken,
						// so the entry stays hidden on later visits; a cancelled dialog does
						// nothing.
						if(text == "2018")
						{
							PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(), 5);

							PlayerPrefsEx.SetString(GameConfig.SaveKey.YoyakuPresent.ToString(), GameConfig.SaveKey.YoyakuPresent.ToString());
							menuPresent.SetActive(false);
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_PRESENT_SUCCESS"), ()=>{});
						}
						else
						{
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_PRESENT_FAILED"), ()=>{});
						}
					}
				});
			}
			else if(index == 7)
			{
				// Starts the 1 s lockout so the tap that closed the menu does not count as a
				// start.
				closeInterval = 1f;
				debugMenu.SetActive(false);
				startButton.SetActive(true);
				//デバッグ画面閉じる
			}
			else if(index == 100)
			{
				// Clears stage progress, sets MaterForceUpdated back to 0 and reloads TitleScene
				// directly, without the fade transition.
				Singleton<StageInfo>.Instance.DebugClear();
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.MaterForceUpdated.ToString(), 0);
				Application.LoadLevel("TitleScene");
			}
		}
	}
}
