/*
 * Provides a base for scenes that waits for the framework boot before running scene code. Start
 * asks Boot to initialize, and its callback writes first-launch defaults, runs the one-time setup,
 * calls the subclass Initialize and only then sets started. Update forwards to OnUpdate only after
 * that point. The static initalized flag is shared by every scene, so setup of the SDKs and user
 * data runs once, while each scene instance tracks its own started flag. Pause and resume pause or
 * resume all tweens and hand off to OnSuspend and OnResume.
 */
using UnityEngine;
using DG.Tweening;

using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.DebugSystem;
using Client.Framework.Analitics;
using Client.Framework.Server;
using Client.Framework.Sounds;
using Client.Framework.Localization;

using Client.Framework.Ad;

namespace Client.Game.Scene
{
	public abstract class SceneBase : SystemBehaviour
	{

		/// <summary>
		/// Static, so it stays true across scene changes. It is set at the end of BootInitalize.
		/// </summary>
		private static bool initalized = false;
		/// <summary>
		/// Per instance, and true only after this scene's Initialize has returned.
		/// </summary>
		private bool started = false;

		public virtual void Initialize()
		{
			Debug.Log("SceneBase.Initalize");
			base.Initialize();
		}

		public virtual void OnUpdate()
		{
			
		}

		protected virtual void OnSuspend()
		{

		}

		protected virtual void OnResume()
		{

		}

		private void OnApplicationPause(bool pauseStatus)
		{
			if(pauseStatus)
			{
				DOTween.PauseAll();
				OnSuspend();
			}
			else
			{
				// A resume that arrives before this scene's boot callback has run is ignored, and
				// the tweens stay paused.
				if(!started)
				{
					return;
				}
				DOTween.PlayAll();

				// If the boot setup never finished, resuming restarts the whole initialization
				// chain instead of calling OnResume.
				if(!initalized)
				{
					_Initalize();
				}
				else
				{
					Client.Framework.Scene.Boot.Instance.Resume(() => OnResume());
				}
			}
		}

		private void Start()
		{
			_Initalize();
			_DebugMenu();
		}

		private void Update()
		{
			// Both flags are needed because initalized alone can already be true from an earlier
			// scene while this one still waits for its boot callback.
			if(!initalized || !started)
			{
				return;
			}
			OnUpdate();
		}

		private void _Initalize()
		{
			Client.Framework.Scene.Boot.Instance.Initialize(GameConfig.BundleId, () =>
			{
				// Order matters: the first-launch defaults are written before BootInitalize reads
				// the volumes and user data.
				BootFirstInitalize();
				BootInitalize();
				Debug.Log("SceneBase [Initialized]");
				Initialize();
				started = true;
			});
		}

		private void _DebugMenu()
		{
			var debugMenu = GetComponent<DebugMenuBase>();
			if(debugMenu != null && Debug.isDebugBuild)
			{
				debugMenu.Setup();
			}
		}

		private void BootFirstInitalize()
		{
			// The launch counter goes up each time a scene's boot callback fires, and the defaults
			// below are written only when the new value is 1.
			var current = PlayerPrefsEx.GetInt(GameConfig.SaveKey.StartUp.ToString()) + 1;
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.StartUp.ToString(), current);
			if(current > 1)
			{
				return;
			}

			SoundManager.Instance.volume.BGM = 0.5f;
			SoundManager.Instance.volume.SE = 0.5f;
			SoundManager.Instance.volume.Voice = 0.5f;
			SoundManager.Instance.volume.Mute = false;

			PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(), 3);

			var showBloodEffect = 0;
			// The BloodEffectOff key is stored as 1 when the current short language is "kr" and as
			// 0 otherwise.
			if(LocalizeManager.Instance.GetCurrentShortLang() == "kr")
			{
				showBloodEffect = 1;
			}
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), showBloodEffect);

			PlayerPrefsEx.SetInt(GameConfig.SaveKey.Vibration.ToString(), 1);
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.InputArrowType.ToString(), 1);
			PlayerPrefsEx.SetInt(GameConfig.SaveKey.NewStageProgress.ToString(), 3);

			PlayerPrefsEx.SetString(GameConfig.SaveKey.FirstInstallVersion.ToString(), Application.version);
		}

		private void BootInitalize()
		{
			if(initalized)
			{
				return;
			}

			Application.targetFrameRate = 60;

			DOTween.Init();
			LocalizeManager.Instance.Initialize();

			var userId = UserIdManager.Instance.userId;
			// A null or empty user id is reported as "none".
			if(string.IsNullOrEmpty(userId))
			{
				userId = "none";
			}
			GoogleAnaliticsManager.Instance.SetUserIDOverride(userId);
			GoogleAnaliticsManager.Instance.DispatchHits();
			GoogleAnaliticsManager.Instance.StartSession();

			Facebook.Unity.FB.Init(() =>
			{
				Debug.Log("FB.Init Completed");

				Facebook.Unity.FB.ActivateApp();

				Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(appLinkResult =>
				{

				});
			});

			AdMob.Instance.Initialize();
			AdVideoManager.Instance.Initialize();

			StageProgressManager.Instance.Initialize(GameConfig.BundleId);

			InitalizeUserData();

			initalized = true;
		}

		private void InitalizeUserData()
		{
			SoundManager.Instance.volume.Initialize();

			// When the cube sheet index reads 0, it takes the value stored under
			// "CurrentBgSheetIndex", which defaults to 0.
			if(PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), 0) == 0)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), PlayerPrefsEx.GetInt("CurrentBgSheetIndex", 0));
			}

			// Marks item 1 of cubes and backgrounds as owned and selects it, once. Because this
			// runs after the copy above, on a fresh save the cube index ends at 1.
			if(PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + "1", 0) == 0)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + "1", 1);
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), 1);
			}

			if(PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + "1", 0) == 0)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + "1", 1);
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentBackGroundIndex.ToString(), 1);
			}
		}
	}
}
