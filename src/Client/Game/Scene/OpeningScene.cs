/*
 * Plays a short opening cutscene. Once resources finish loading, it spawns a crowd of pooled
 * humans at fixed positions, plus a zombie and a victim beyond the crowd, and starts music and
 * sound effects. Each frame the crowd walks toward +z while the camera moves back along -z four
 * times faster. When the camera passes the far end of the crowd, the scene requests the next scene
 * and then keeps narrowing the field of view. OnUpdate runs only after Initialize completes, so
 * humanList is already filled before any movement happens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Analitics;
using Client.Framework.Server;
using Client.Framework.Pools;
using Client.Framework.Sounds;
using Client.Framework.Native;
using Client.Framework.Localization;
using Client.Framework.Behaviours;
using Client.Framework.Vender;

namespace Client.Game.Scene
{
	/// <summary>
	/// 오프닝
	/// </summary>
	public class OpeningScene : SceneBase
	{
		#region UnityEditor

		[SerializeField]
		private Camera camera;
		[SerializeField]
		private GameObject movieHumanPrefab;
		[SerializeField]
		private List<Material> materialList;
		[SerializeField]
		private Material zombieMaterial;
		[SerializeField]
		private Transform humanRoot;

		#endregion // UnityEditor

		/// <summary>
		/// Only the crowd spawned from positionList is kept here. The zombie and the victim are not
		/// added, so they stay still while the crowd walks.
		/// </summary>
		private List<Transform> humanList = new List<Transform>();
				
		/// <summary>
		/// Crowd walking speed in units per second. Initialize replaces it with the stored
		/// "MovieDebugSpeed" value when that value is positive.
		/// </summary>
		private float speed = 10f;
		private float cameraSpeed = 40f;
		private float fovSpeed = 80f;
		private float waitTime = 2f;
		/// <summary>
		/// Stays 0 while the camera moves back and becomes 1 once the next scene has been
		/// requested. Switching to 1 keeps the Load call from being made more than once.
		/// </summary>
		private int step = 0;

		/// <summary>
		/// Crowd offsets under humanRoot, 33 entries. The last z (-85) anchors the zombie at -115,
		/// the victim at -117 and the camera stop point at -105.
		/// </summary>
		private List<Vector3> positionList = new List<Vector3>() {
			new Vector3(0, 0, 0f),
			new Vector3(5, 0f, -1f),
			new Vector3(-5, 0f, 3f),
			new Vector3(-4f, 0f, -5f),
			new Vector3(4f, 0f, -4f),
			new Vector3(1.5f, 0f, -3f),
			new Vector3(3f, 0f, 0f),
			new Vector3(-6f, 0f, -8f),
			new Vector3(-2f, 0f, -6f),
			new Vector3(1f, 0f, -16f),
			new Vector3(-4.5f, 0f, -19f),
			new Vector3(4f, 0f, -15f),
			new Vector3(-4f, 0f, -25f),
			new Vector3(4f, 0f, -24f),
			new Vector3(1.5f, 0f, -23f),
			new Vector3(3f, 0f, -30f),
			new Vector3(-6f, 0f, -38f),
			new Vector3(-2f, 0f, -36f),
			new Vector3(1f, 0f, -46f),
			new Vector3(-4.5f, 0f, -49f),
			new Vector3(4f, 0f, -45f),
			new Vector3(1f, 0f, -56f),
			new Vector3(-4.5f, 0f, -59f),
			new Vector3(4f, 0f, -55f),
			new Vector3(-4f, 0f, -65f),
			new Vector3(4f, 0f, -64f),
			new Vector3(1.5f, 0f, -63f),
			new Vector3(3f, 0f, -70f),
			new Vector3(-6f, 0f, -78f),
			new Vector3(-2f, 0f, -76f),
			new Vector3(1f, 0f, -86f),
			new Vector3(-4.5f, 0f, -89f),
			new Vector3(4f, 0f, -85f)
		};

		private string[] seList = new string[] { "se1_attack", "se2_dead1", "se3_panic", "horror_pianochord1" };

		public override void Initialize()
		{
			Debug.Log("MovieScene.Initalize");

			// Registers an empty handler, so the Android back key does nothing during the opening.
			AndroidBackKey.Instance.Set(() => { });
			if(PlayerPrefsEx.GetInt("MovieDebugSpeed", 0) > 0)
			{
				speed = PlayerPrefsEx.GetInt("MovieDebugSpeed", 0);
			}

			SoundManager.Instance.Initialize();
			SoundManager.Instance.LoadSE(seList);
			SoundManager.Instance.LoadBGM("death_sound1");
			// Everything that needs the loaded sounds runs inside this callback, after the load
			// requests above have been issued.
			ResourceManager.Instance.ResourcesLoaded(() =>
			{
				SoundManager.Instance.SetSE(seList);
				SoundManager.Instance.SetBGM("death_sound1");

				SoundManager.Instance.PlayBGM("death_sound1");

				for (int i = 0; i < positionList.Count; i++)
				{
					var human = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
					human.SetParent(humanRoot);
					human.localPosition = positionList[i];
					// Materials cycle by index: i=0, 3 and 6 use the first material and i=1 and 4
					// use the second, so materialList needs at least three entries.
					human.GetComponentInChildren<SkinnedMeshRenderer>().material = materialList[i % 3];

					var animationClipNumber = (i % 3);
					// The first eleven humans choose among three motions and later ones among two.
					// For example, i=5 gives Motion2 and i=11 gives Motion1.
					if(i > 10)
					{
						animationClipNumber = (i % 2);
					}
					var animationKey = "Motion" + animationClipNumber;

					// Each human starts its motion after a delay from AMath.FRand(0, 0.3f), so the
					// crowd does not animate in lockstep.
					CoroutineCommon.CallWaitForSeconds(AMath.FRand(0, 0.3f), () =>
						human.GetComponentInChildren<AnimationObserver>().PlayTransition(animationKey)
					);

					humanList.Add(human);
				}

				{
					// The zombie stands 30 units beyond the last crowd position, turned 180
					// degrees and given zombieMaterial. After waitTime it plays its attack, and
					// the attack and death sounds play with it.
					var position = new Vector3(0f, 0f, positionList[positionList.Count - 1].z - 30);
					var human = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
					human.SetParent(humanRoot);
					human.localPosition = position;
					human.localRotation = Quaternion.Euler(0, 180f, 0);
					human.GetComponentInChildren<SkinnedMeshRenderer>().material = zombieMaterial;
					CoroutineCommon.CallWaitForSeconds(waitTime, () =>
					{
						var observer = human.GetComponentInChildren<AnimationObserver>();
						observer.PlayTransition("Attack");

						SoundManager.Instance.PlaySE("se1_attack");
						SoundManager.Instance.PlaySE("se2_dead1");
					});
				}

				{
					// The victim stands 2 units beyond the zombie with the prefab's default
					// material and plays its death transition at the same waitTime.
					var position = new Vector3(0f, 0f, positionList[positionList.Count - 1].z - 32);
					var human = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
					human.SetParent(humanRoot);
					human.localPosition = position;
					CoroutineCommon.CallWaitForSeconds(waitTime, () =>
					{
						var observer = human.GetComponentInChildren<AnimationObserver>();
						observer.PlayTransition("Dead");
					});
				}

				// The fade-in starts only after the whole cast has been placed.
				SceneManager.Instance.FadeIn(0.25f, "ColorFadeTransition");
				SoundManager.Instance.PlaySE("se3_panic");

			});
		}

		public override void OnUpdate()
		{
			_HumanMove();

			if(step == 0)
			{
				camera.transform.localPosition += Vector3.back * cameraSpeed * Time.deltaTime;
				// With the last z at -85 the camera stops at z -105. It is snapped exactly there
				// at height 1, which removes any overshoot from a long frame.
				if(camera.transform.localPosition.z <= positionList[positionList.Count - 1].z - 20)
				{
					step = 1;

					camera.transform.localPosition = new Vector3(0, 1, positionList[positionList.Count - 1].z - 20);
					// Later frames of this scene run the step 1 branch below while the load and
					// fade proceed.
					SceneManager.Instance.Load("ZombieScene", 0.25f, "ColorFadeTransition");
				}
			}
			else
			{
				// Zooms in at 80 degrees per second and clamps at 10.
				camera.fieldOfView -= fovSpeed * Time.deltaTime;
				if(camera.fieldOfView <= 10)
				{
					camera.fieldOfView = 10f;
				}
			}
		}

		/// <summary>
		/// Moves only the crowd. At speed 10 and 60 frames per second, each human advances about
		/// 0.17 units per frame.
		/// </summary>
		private void _HumanMove()
		{
			foreach(var h in humanList)
			{
				h.localPosition += Vector3.forward * speed * Time.deltaTime;
			}
		}
	}
}
