/*
 * Keeps per-stage success and failure counts, caching them in two dictionaries and saving them in
 * PlayerPrefsEx. It also reports results to Google Analytics. Initialize preloads the cache for
 * every stage below StageInfo's forward stage. AddResult sends an analytics event and then
 * increments the cache and the stored count for the stage. The first success of a stage gets an
 * extra event, but only when the stage was not preloaded. _Send posts one result to the server,
 * choosing a versioned endpoint from a stored setting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Client.Framework.Analitics;
using Client.Game;
using Client.Game.Controller.Infection;
using Client.Framework.Vender;
using Client.Framework.Core;

namespace Client.Framework.Server
{
	public class StageProgressManager : GameSingleton<StageProgressManager>
	{
			private enum SaveKey
			{
				/// <summary>
				/// Each key is suffixed with the stage index, so stage 3's successes are stored
				/// under "StageProgressSuccess3".
				/// </summary>
				StageProgressSuccess,
				StageProgressFailed,
			}
		/// <summary>
		/// Caches of the stored counts, keyed by stage index; a stage not yet in them is read from
		/// storage the first time it is used.
		/// </summary>
		private Dictionary<int, int> successDict = new Dictionary<int, int>();
		private Dictionary<int, int> failedDict = new Dictionary<int, int>();

		string bundleId;
		private bool initialized = false;
		public void Initialize(string bundleId)
		{
			if (this.initialized) return;

			this.bundleId = bundleId;

			// Stages 0 to forwordStage-1 are loaded, so a forward stage of 5 caches indices 0
			// through 4.
			int forwordStage = StageInfo.Instance.GetForwordStage();
			for (int i = 0; i < forwordStage; i++)
			{
				this.successDict[i] = this.GetSuccessCount(i);
				this.failedDict[i] = this.GetFailedCount(i);
			}

			this.initialized = true;
		}

		/// <summary>
		/// ステージの結果を追加
		/// アナリティクスにも送信
		/// </summary>
		/// <param name="stageIndex"></param>
		/// <param name="result"></param>
		public void AddResult(int stageIndex, bool result, int time)
		{
			// Debug builds record nothing, neither the analytics event nor the counts.
			if (Debug.isDebugBuild) return;
			
			// The category ends with the running app version, so results are grouped per version.
			string category = AnaliticsConfig.EventCategory.Progress.ToString() + Application.version;
			string action = result ? AnaliticsConfig.EventAction.Success.ToString() : AnaliticsConfig.EventAction.Failed.ToString();
			
			GoogleAnaliticsManager.Instance.LogEvent(category, action, "stage" + stageIndex, stageIndex);
			
			if (result)
			{
				this._AddSuccess(stageIndex, time);
			}
			else
			{
				this._AddFailed(stageIndex);
			}
		}
		
		/// <summary>
		/// 成功時の登録
		/// </summary>
		/// <param name="stageIndex"></param>
		private void _AddSuccess(int stageIndex, int time)
		{
			// 最初の1回はアナリティクス
			if (!this.successDict.ContainsKey(stageIndex))
			{
				// This branch is reached only for stages that were not preloaded. The
				// first-success event then fires only when the stored count is still 0.
				this.successDict[stageIndex] = this.GetSuccessCount(stageIndex);
				if (this.successDict[stageIndex] == 0)
				{
					string category = AnaliticsConfig.EventCategory.Progress.ToString() + PlayerPrefsEx.GetString(Client.Game.GameConfig.SaveKey.FirstInstallVersion.ToString()); ;
					// D3 pads the index to three digits, so stage 7 is labelled "stage007"; the
					// event value is the time passed in.
					string name = string.Format ("stage{0:D3}", stageIndex);
					GoogleAnaliticsManager.Instance.LogEvent(category, AnaliticsConfig.EventAction.FirstSuccess.ToString(), name, time);
				}
			}
			// クリア数を増やす
			this.successDict[stageIndex]++;
			// 保存
			this._SetSuccessCount(stageIndex);
		}
		
		/// <summary>
		/// 失敗時の登録
		/// </summary>
		/// <param name="stageIndex"></param>
		private void _AddFailed(int stageIndex)
		{
			// 最初の1回
			if (!this.failedDict.ContainsKey(stageIndex))
			{
				// The cache starts from the stored count, so the increment below continues from
				// the saved total.
				this.failedDict[stageIndex] = this.GetFailedCount(stageIndex);
			}
			// 失敗数を増やす
			this.failedDict[stageIndex]++;
			// 保存
			this._SetFailedCount(stageIndex);
		}


		/// <summary>
		/// 成功数を取得する
		/// </summary>
		/// <param name="stageIndex"></param>
		/// <returns></returns>
		public int GetSuccessCount(int stageIndex)
		{
			return PlayerPrefsEx.GetInt(SaveKey.StageProgressSuccess.ToString() + stageIndex.ToString(), 0);
		}

		/// <summary>
		/// 失敗数を取得する
		/// </summary>
		/// <param name="stageIndex"></param>
		/// <returns></returns>
		public int GetFailedCount(int stageIndex)
		{
			return PlayerPrefsEx.GetInt(SaveKey.StageProgressFailed.ToString() + stageIndex.ToString(), 0);
		}

		/// <summary>
		/// 成功数を保存
		/// </summary>
		/// <param name="stageIndex"></param>
		private void _SetSuccessCount(int stageIndex)
		{
			// AddInt adds 1 to the stored value rather than writing the cached count, so storage
			// and cache agree only while they started equal.
			PlayerPrefsEx.AddInt(SaveKey.StageProgressSuccess.ToString() + stageIndex.ToString(), 1);
		}

		/// <summary>
		/// 失敗数を保存
		/// </summary>
		/// <param name="stageIndex"></param>
		private void _SetFailedCount(int stageIndex)
		{
			PlayerPrefsEx.AddInt(SaveKey.StageProgressFailed.ToString() + stageIndex.ToString(), 1);
		}

		/// <summary>
		/// サーバに送信
		/// ※ これテストと継続時用
		/// </summary>
		/// <param name="stageIndex"></param>
		/// <param name="success"></param>
		private void _Send(int stageIndex, bool success)
		{
			// Nothing is sent while no bundle id has been set.
			if (!string.IsNullOrEmpty(this.bundleId))
			{
				Dictionary<string, string> post = new Dictionary<string, string>();
				post["bundleid"] = this.bundleId;
				post["userid"] = UserIdManager.Instance.userId;
				post["device"] = ServerConfig.DeviceType.android.ToString();
				post["stage"] = stageIndex.ToString();
				post["result"] = (success) ? "1" : "0";

				if (string.IsNullOrEmpty(post["userid"]))
				{
					// An empty user id is replaced by "none" so the server always gets a value.
					post["userid"] = "none";
				}


				Debug.Log("bundleid:" + post["bundleid"] + " / userid:" + post["userid"] + " / device:" + post["device"] + " / stage:" + post["stage"] + " / result:" + post["result"]);

					// ゲームバージョンをサーバ側に送信するかどうか
					// 送信した場合はサーバ側も[1][2][3]say...に区別されて送信可能 

				string path = "infection/stageprogress.php";
				// The stored setting plus one picks the endpoint: stored 0 gives 1 and the plain
				// path; stored 2 gives 3, the versioned path and version "3".
				int gameConfig = PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.NewStageProgress.ToString(), 0) + 1;

				if (gameConfig >= 2)
				{
					path = "infection/stageprogress_version.php";
					post["version"] = gameConfig.ToString();
				}

				string url = string.Format("{0}{1}", "https://games.example/api/", path);
				Debug.Log("url:" + url);
				// The response is ignored, so a failed send is neither retried nor reported.
				Restful.Instance.POST(url, post, (WWW www) =>
					{
					});
			}
		}



	}
}
