/*
 * Runs the stage-select screen. Once resources finish loading, it sets up sound, the script engine
 * and the counter labels, then builds one pooled page for every 30 unlocked stages, each holding a
 * five-column grid of stage frames. Paging works through targetPage: the left and right buttons
 * change it, and OnUpdate slides the pages toward it until _SetPage snaps them into place and
 * makes currentPage equal to it. Clicking a frame opens the start dialog, and its normal, item or
 * video-ad choices all end in _StartStage, which loads the zombie scene. Purchases and reward
 * videos update the fast-item count in PlayerPrefsEx and the text labels, and most handlers do
 * nothing while a dialog or the menu is open.
 */
using UnityEngine;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Native;
using Client.Framework.Ad;
using Client.Framework.Server;
using Client.Framework.UI.Dialog;
using Client.Framework.Scene;
using Client.Framework.Scripts;
using Client.Framework.Pools;
using Client.Framework.Sounds;
using Client.Framework.Analitics;
using Client.Framework.Behaviours.UI;
using Client.Framework.Dao;
using System.Collections.Generic;
using Client.Game.View.Scripts;
using Client.Game.View.Dialog;
using Client.Game.Controller;
using Client.Game.Controller.Infection;
using Client.Game.Model.Master;
using Client.Game.Dialog;
using Client.Game.View.UI;
using UnityEngine.UI;
namespace Client.Game.Scene
{
	public class StageSelectScene : SceneBase
	{
		#region PlayerPrefs
		private enum SaveKey
		{
			CurrentPageIndex,
		}
		#endregion
		#region inspector
		[SerializeField]
		private Transform contentRoot;
		[SerializeField]
		private GameObject stageSheetPrefab;
		[SerializeField]
		private GameObject framePrefab;
		[SerializeField]
		public StageSelectSceneScriptEngineContainer scriptContainer;
		[SerializeField]
		private List<Transform> pivotList;
		[SerializeField]
		private GameObject leftButton;
		[SerializeField]
		private GameObject rightButton;
		[SerializeField]
		private ButtonInteractObserver purchaseButton;
		[SerializeField]
		private ButtonInteractObserver collectionButton;
		[SerializeField]
		private Text fastItemCountText;
		[SerializeField]
		private Text infomationText;
		[SerializeField]
		private Text pointCounttext;
		[SerializeField]
		private StageStartDialog stageStartDialog;
		[SerializeField]
		private PurchaseDialog purchaseDialog;
		[SerializeField]
		private CollectionDialog collectionDialog;
		[SerializeField]
		private AdVideoTimerButton adVideoTimerButton;
		[SerializeField]
		private StageSelectMenuContainer stageSelectMenuContainer;
		#endregion
		/// <summary>
		/// This is the number of stages per page. With five columns, a page holds six rows.
		/// </summary>
		private const int PageCount = 30;
		/// <summary>
		/// This and FrameHeight are the grid steps used for each frame's anchoredPosition.
		/// </summary>
		private const int FrameWidth = 125;
		private const int FrameHeight = 105;
		private List<Transform> pageList = new List<Transform>();
		/// <summary>
		/// The same array is loaded in Initialize and set again after resources load, so both steps
		/// see the same names.
		/// </summary>
		string[] seList = new string[]
		{
		"se2_dead1","horror_pianochord1","click",
		};
		/// <summary>
		/// currentPage is the page the layout last snapped to, and targetPage is the page the pages
		/// are sliding toward. They differ only while a slide is running.
		/// </summary>
		private int currentPage;
		private int targetPage;
		private int maxPage;
		/// <summary>
		/// This is the horizontal distance from pivot 0 to pivot 2, and it is used as the spacing
		/// between pages.
		/// </summary>
		private float screenWidth;
		#region implement Scene.IScene
		public override void Initialize()
		{
			Debug.Log("TitleScene.Initalize");
			GameSingleton<GoogleAnaliticsManager>.Instance.LogScreen("StageSelectScene");

			Screen.fullScreen = false;

			// The back key does nothing while a dialog is open. It closes the menu if the menu is
			// open, and otherwise opens it through OnClickMenu.
			SceneSingleton<AndroidBackKey>.Instance.Set(()=>
			{
				if(SceneSingleton<DialogManager>.Instance.IsActive(true))return;
				if(stageSelectMenuContainer.IsActive())
				{
					stageSelectMenuContainer.OnCancel();
				}else{
					OnClickMenu();
				}
			});

			//広告の準備開始
			GameSingleton<AdMob>.Instance.ShowBanner(true);

			//音を初期化
			GameSingleton<SoundManager>.Instance.Initialize();
			//SE読み込み
			GameSingleton<SoundManager>.Instance.LoadSE(seList);
			//BGM読み込み
			GameSingleton<SoundManager>.Instance.LoadBGM(new string[]{"death_sound1"});
			//ResourceManagerのリソースを読んでからじゃないと、ScriptCommandMasterの処理が走れない
			GameSingleton<ResourceManager>.Instance.ResourcesLoaded(()=>
			{
				//SE読み込んで
				GameSingleton<SoundManager>.Instance.SetSE(seList);
				GameSingleton<SoundManager>.Instance.SetBGM(new string[]{"death_sound1"});
				GameSingleton<SoundManager>.Instance.PlayBGM("death_sound1", false);
				//スクリプトコンテナ初期化
				SceneSingleton<ScriptEngine>.Instance.Initialize(scriptContainer,GameSingleton<MasterManager>.Instance.Get<ScriptCommandMaster>(),GameSingleton<MasterManager>.Instance.Get<ScriptVarMaster>());
				scriptContainer.Initialize(collectionDialog);
				//購入成功時のコールバック
				SceneSingleton<PurchaserController>.Instance.onBuySuccess = OnBuySuccess;

				// An empty or null user id is shown as "none", so the info text always has a
				// value.
				string playerId = GameSingleton<UserIdManager>.Instance.userId;
				if(string.IsNullOrEmpty(playerId))
				{
					playerId = "none";
				}
				infomationText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_USERID",playerId,GameSingleton<NativeManager>.Instance.GetVersion());
				// Both counters default to 0, so nothing saved yet shows as "x0" and ":0".
				fastItemCountText.text = "x"+PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0).ToString();
				pointCounttext.text = ":"+PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentPoint.ToString(),0).ToString();

				//開放されているステージ
				int forwardStage = StageInfo.Instance.GetForwordStage();
				// forwardStage is the highest unlocked stage. A value of 0 means nothing is saved
				// yet, so stage 1 is unlocked and stored. When _CheckOpenDialog returns true it
				// has already saved the next stage, so only the local copy is raised here.
				if(forwardStage == 0)
				{
					forwardStage = 1;
					StageInfo.Instance.SetForwordStage(1);
				}else if(_CheckOpenDialog(forwardStage)){
					forwardStage++;
				}

				//max page
				maxPage = (forwardStage-1)/PageCount+1;
				// Starting on the last page shows the newest stage. For example, forwardStage 30
				// gives maxPage 29/30+1 = 1, and forwardStage 31 gives 30/30+1 = 2.
				currentPage = maxPage-1;
				// This needs at least three pivots. Pivot 1 is where the visible page sits.
				screenWidth = Mathf.Abs(pivotList[0].transform.localPosition.x - pivotList[2].transform.localPosition.x);
				for(int i = 0; i < maxPage; i++)
				{
					var page = SceneSingleton<ObjectPool>.Instance.CreateGameObject<SystemBehaviour>(stageSheetPrefab);
					page.cachedTransform.SetParent(contentRoot);
					page.InitializeTransform();

					var rectTransform = page.GetComponent<RectTransform>();
					rectTransform.sizeDelta = new Vector2(640f,700f);

					// The pages are first laid out to the right of pivot 1. _SetPage moves them
					// again after the loop so the current page is centred.
					page.cachedTransform.localPosition = pivotList[1].transform.localPosition+(Vector3.right * (i*screenWidth));
					//ページ追加
					pageList.Add(page.cachedTransform);

					//一ページ分のステージ作成
					int start = i*PageCount+1;
					// Only the last page is cut short at forwardStage. For example, forwardStage
					// 37 with i = 1 gives start 31 and stop 37, which is seven frames.
					int stop = Mathf.Min((i+1)*PageCount,forwardStage);

					int count = 0;
					for(int j = start; j <= stop; j++)
					{
						var frame = SceneSingleton<ObjectPool>.Instance.CreateGameObject<StageFrameContainer>(framePrefab);
						frame.transform.SetParent(page.cachedTransform);
						frame.InitializeTransform();
						// count%5 is the column and count/5 is the row. For example, count 7 gives
						// column 2 and row 1, which places the frame at (255, -120).
						frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(5+FrameWidth*(count%5),-15-FrameHeight*(count/5));
						int score = StageInfo.Instance.GetScore(j);
						StageInfo.Result result = StageInfo.Instance.GetResult(j);
						frame.SetData(j,score,result);
						
						// Only the frame for forwardStage itself, the last frame on the last page,
						// gets SetForword.
						if(j == stop && i == maxPage-1)
						{
							frame.SetForword();
						}
						frame.onClicked = OnClick;
						count++;
					}

				}


				// This snaps every page into place around currentPage and sets whether the arrow
				// buttons are shown.
				_SetPage(currentPage);

				//ステージセレクト
				GameSingleton<SceneManager>.Instance.FadeIn(0.25f, "ColorFadeTransition");

				// The stage-20 script plays only when stage 20 is open, the clear flag count of
				// its own label is 0, and the label exists. The banner is hidden first.
				string scriptLabel = "StageSelectSceneStage"+20;
				if(forwardStage >= 20)
				{
					//コレクションボタン回して
					collectionButton.SetActive(true);

					if(SceneSingleton<ScriptEngine>.Instance.GetClearFlagCount(scriptLabel) == 0 && SceneSingleton<ScriptEngine>.Instance.IsExistLabel(scriptLabel))
					{
						GameSingleton<AdMob>.Instance.ShowBanner(false);
						SceneSingleton<ScriptEngine>.Instance.Play(scriptLabel, ()=>
						{
						});
					}

				}
				else
				{
					// Below stage 20 the collection button stays hidden.
					collectionButton.SetActive(false);
				}

			});
		}
		/// <summary>
		/// Returns true only when forwardStage is in UpdateStageList, is cleared, and has no saved
		/// dialog flag yet. It then unlocks the next stage, shows the dialog and sets the flag for
		/// this list entry and every later one, so those entries never trigger it again. For
		/// example, with the list [40, 50] and stage 40 cleared, stage 41 is unlocked and the flags
		/// for both 40 and 50 are set.
		/// </summary>
		private bool _CheckOpenDialog(int forwardStage)
		{
			//更新のステージがなければ処理しない
			if(StageInfo.UpdateStageList.Count == 0)
			{
				return false;
			}
			//更新のステージリストに入ってないなら処理しない
			if(!StageInfo.UpdateStageList.Contains(forwardStage))
			{
				return false;
			}
			//ステージクリアじゃないなら処理しない
			if(StageInfo.Instance.GetResult(forwardStage) != StageInfo.Result.Clear)
			{
				return false;
			}
			//解放済みのものは処理しない
			if(PlayerPrefsEx.GetInt(GameConfig.SaveKey.OpenInfoDialog.ToString()+forwardStage.ToString(),0) > 0)
			{
				return false;
			}
			// From here on, forwardStage is the newly opened stage, and the dialog text uses it.
			forwardStage++;
			//一つ先を解放しておく
			StageInfo.Instance.SetForwordStage(forwardStage);

			//解放ダイアログを表示
			SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_OPEN_NEW_STAGE",forwardStage), ()=>
			{
			});
			//解放セーブ
			int index = StageInfo.UpdateStageList.IndexOf(forwardStage-1);
			// index is not negative here, because the checks above confirmed that the original
			// stage is in the list.
			for(int i = index; i < StageInfo.UpdateStageList.Count; i++)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.OpenInfoDialog.ToString()+StageInfo.UpdateStageList[i].ToString(),1,true);
			}
			return true;
		}
		/// <summary>
		/// Saves the chosen stage and lowers MovieInterval by one on each start while it is
		/// positive, then loads ZombieScene.
		/// </summary>
		public void _StartStage(int stage)
		{
			StageInfo.Instance.SetCurrentStage(stage);
			//未選択ならランダム動画の解除＆カウント消費開始
			int movieInterval = PlayerPrefsEx.GetInt(GameConfig.SaveKey.MovieInterval.ToString(),0);
			if(movieInterval > 0)
			{
				PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(),movieInterval-1,true);
			}
			GameSingleton<SceneManager>.Instance.Load("ZombieScene",0.25f,"ColorFadeTransition");
		}
		//クリックされたら
		private void OnClick(int stage)
		{
			// Clicks on a frame are ignored while any dialog or the menu is showing.
			if(SceneSingleton<DialogManager>.Instance.IsActive(true))return;
			if(stageSelectMenuContainer.IsActive())return;
			stageStartDialog.Show(stage,PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0),result=>
			{
				if(result == StageStartDialog.Result.Normal)
				{
					_StartStage(stage);
				}
				else if(result == StageStartDialog.Result.Fast)
				{
					SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_ITEM_FAST_START"), (selected) =>
					{
						if (selected == 1)
						{
							// Max keeps the item count at 0 or more even if no items are left.
							// FastEnable is saved as a string flag before the stage loads.
							int count = Mathf.Max(0,PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0)-1);
							PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(),count,true);
							PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(),GameConfig.SaveKey.FastEnable.ToString(),true);
							_StartStage(stage);
						}
					});
				}
				else if(result == StageStartDialog.Result.MovieFast)
				{
					SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM_START"), (selected) =>
					{
						if (selected == 1)
						{
							GameSingleton<AdVideoManager>.Instance.Show((videoresult)=>
							{
								if(videoresult)
								{
									PlayerPrefsEx.SetString(GameConfig.SaveKey.FastEnable.ToString(),GameConfig.SaveKey.FastEnable.ToString(),true);
									// _StartStage lowers this value at once, so it is 2 when the
									// stage begins.
									PlayerPrefsEx.SetInt(GameConfig.SaveKey.MovieInterval.ToString(),3,true);
									_StartStage(stage);
								}
								else
								{
									SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"), ()=>
									{
									});
								}
							});
						}
					});
				}
			});

		}
		/// <summary>
		/// This is called every frame and keeps sliding the pages until _MovePage snaps them and
		/// makes the two page values equal.
		/// </summary>
		public override void OnUpdate()
		{
			if(targetPage != currentPage)
			{
				_MovePage(targetPage);
			}
		}
		#endregion
		//ページセット
		private void _SetPage(int page)
		{
			for(int i = 0; i < maxPage; i++)
			{
				// An offset of (i-page)*screenWidth puts the chosen page on pivot 1 and spaces the
				// other pages to its left and right.
				pageList[i].localPosition = pivotList[1].transform.localPosition+(Vector3.right * ((i-page)*screenWidth));
			}

			targetPage = page;
			currentPage = page;

			//ボタン設定
			leftButton.SetActive(page > 0);
			rightButton.SetActive(page < maxPage-1);
		}
		private void _MovePage(int page)
		{
			for(int i = 0; i < maxPage; i++)
			{
				Vector3 pos = pivotList[1].transform.localPosition+(Vector3.right * ((i-page)*screenWidth));
				Vector3 diff = pos - pageList[i].localPosition;
				// Each frame covers 10*deltaTime of the remaining distance. At 60 fps that is
				// about a sixth of the gap, so the movement eases out.
				pageList[i].localPosition += diff * Time.deltaTime * 10f;
				// As soon as any page is within 1 unit of its target, every page is snapped into
				// place and the slide ends.
				if(diff.magnitude <= 1.0f)
				{
					
					_SetPage(targetPage);
					currentPage = targetPage;
					
				}
			}
		}
		//いずれかのダイアログが表示されてたら
		private bool _IsActive()
		{
			// Every button handler uses this to ignore input while any dialog or the menu is
			// showing.
			if(SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return true;
			}
			if(stageStartDialog.IsActive())
			{
				return true;
			}
			if(purchaseDialog.IsActive())
			{
				return true;
			}
			if(stageSelectMenuContainer.IsActive())
			{
				return true;
			}
			if(collectionDialog.IsActive())
			{
				return true;
			}
			return false;
		}
		//購入した
		private void OnBuySuccess(string key)
		{
			// The first non-consumable entry counts as ad removal. A flag is saved, the banner is
			// hidden and a dialog confirms the purchase.
			if(key == PurchaserController.NonConsumableItemList[0])
			{
				//広告削除が成功したら
				PlayerPrefsEx.SetString(GameConfig.SaveKey.RemoveAd.ToString(),GameConfig.SaveKey.RemoveAd.ToString(),true);//広告チェック用セーブ
				GameSingleton<AdMob>.Instance.ShowBanner(false);
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("PURCHASE_DIALOG_SUCCESS_REMOVE_AD"), ()=>
				{
				});
				return;
			}

			//リストアの成功失敗
			if(key == "com.obvotix.infection.restore.success")
			{
				//成功後の処理はする必要性がなさそうだ
				return;
			}
			if(key == "com.obvotix.infection.restore.failed")
			{
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_PURCHASE_RESTORE_FAILED"), ()=>
				{
				});
				return;
			}

			//どうぐを買ったなら
			var data = SceneSingleton<PurchaserController>.Instance.GetItemData(key);
			// Any other key is looked up as item data, and only a count above 0 adds fast items.
			if(data.count > 0)
			{
				//個数
				PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(),data.count,true);
				// The labels are refreshed in the dialog's callback, after the item count has
				// already been saved.
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("PURCHASE_DIALOG_SUCCESS_ITEM",data.count), ()=>
				{
					string playerId = GameSingleton<UserIdManager>.Instance.userId;
					if(string.IsNullOrEmpty(playerId))
					{
						playerId = "none";
					}
					infomationText.text = GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_USERID",playerId,GameSingleton<NativeManager>.Instance.GetVersion());
					fastItemCountText.text = "x"+PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0).ToString();
				});
			}
		}
		//どうぐ購入押されたら
		public void OnClickBuy()
		{
			if(_IsActive())return;

			SceneSingleton<PurchaserController>.Instance.ShowItemDialog(()=>
			{
				
			});
		}
		//動画押されたら
		public void OnClickMovie()
		{
			if(_IsActive())return;

			SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_MOVIE_ITEM"), result =>
			{
				if(result == 1)
				{
					// A successful reward video adds one fast item and updates the count label.
					adVideoTimerButton.ShowMovie(movieresult =>
					{
						if(movieresult)
						{
							//個数
							PlayerPrefsEx.SetInt(GameConfig.SaveKey.FastItemCount.ToString(),PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0)+1,true);
							fastItemCountText.text = "x"+PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(),0).ToString();
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_DIALOG_GETTED_ITEM"), ()=>
							{
							});
						}
						else
						{
							SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("DIALOG_MOVIE_ERROR"), ()=>
							{
							});
						}
					});
				}
			});
		}
		//コレクションが押されたら
		public void OnClickCollection()
		{
			if(_IsActive())return;
			collectionDialog.Show(()=>
			{
				
			});
		}
		//左が押されたら
		public void OnClickLeft()
		{
			if(_IsActive())return;
			// targetPage stays within 0 to maxPage-1, and OnUpdate then slides the pages to it.
			targetPage--;
			if(targetPage <= 0)
			{
				targetPage = 0;
			}
		}
		//右が押されたら
		public void OnClickRight()
		{
			if(_IsActive())return;
			targetPage++;
			if(targetPage >= maxPage)
			{
				targetPage = maxPage-1;
			}
		}
		//メニューおされた
		public void OnClickMenu()
		{
			if(_IsActive())return;
			stageSelectMenuContainer.SetActive(true);
		}
	}
}
