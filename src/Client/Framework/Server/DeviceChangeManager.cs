/*
 * Handles moving a player's account from one device to another through a password issued by the
 * game server. On the old device, CreatePassword registers the current user id and bundle id and
 * gets back a password. It then uploads the combined gem count and hands the password to the
 * caller. On the new device, ChangeExecute makes three requests in a chain: it sends the password
 * to get the user id, reads that id's gem balance, and deletes the server record. Only after the
 * delete succeeds does it save the new user id and the balance through UserIdManager and
 * GemManager. Initialize must be called before either method.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;

namespace Client.Framework.Server
{
	// 機種変更の状態遷移
	// When you want to transfer your data :
	// 
	// [Old Device]
	// 1.Start device change -> password generate
	// 2.Copy password
	// 3.Completed
	// 
	// [New Device]
	// 4.Input password
	// 5.Change data succeeded
	//
	public class DeviceChangeManager : GameSingleton<DeviceChangeManager>
	{
		// 初期化されているか
		private bool initialized = false;

		// BundleID
		string bundleId;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="bundleId">ゲーム別BundleID</param>
		public void Initialize(string bundleId)
		{
			// Until this runs, CreatePassword and ChangeExecute return at once without calling
			// their callbacks.
			this.bundleId = bundleId;
			this.initialized = true;
		}

		/// <summary>
		/// 機種変更［申請時］
		/// データサーバに現在のUserIdとBundleIdを登録しておく。
		/// 登録した後にUserIdを保管するためのパスワードを取得する。
		/// </summary>
		/// <param name="onComplete"></param>
		public void CreatePassword(System.Action<string> onComplete)
		{
			// Returning here never calls onComplete, so a caller that waits on it gets no answer
			// at all.
			if (!this.initialized) return;

			Dictionary<string, string> post = new Dictionary<string, string>();
			post["bundleid"] = this.bundleId;
			post["userid"] = UserIdManager.Instance.userId;
			post["device"] = ServerConfig.DeviceType.android.ToString();

			Debug.Log("bundleid:" + post["bundleid"] + " / userid:" + post["userid"]);

			string url = string.Format("{0}{1}", "https://games.example/api/", "common/devicechangegenerate.php"); ;
			Restful.Instance.POST(url, post, (WWW www) =>
			{
				// Only a reply containing "value=" counts. The password is the piece after the
				// first '=', so "value=abc" gives "abc".
				if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text) && www.text.IndexOf("value=") >= 0) {

						// [Receive] value=[PASSWORD]
					string[] datas = www.text.Split('=');
					// Split cuts at every '=', so a password that itself contained '=' would be
					// cut short here.
					string password = datas[1];

						// ユーザーのコインを保存する
					post["value"] = GemManager.Instance.Gems.ToString();

					// The same post dictionary is reused, so this request carries bundleid, userid
					// and device plus the combined free and paid gem count in "value".
					string gemurl = string.Format("{0}{1}", "https://games.example/api/", "common/gemset.php");
					Restful.Instance.POST(gemurl, post, (WWW gemwww) =>
					{
						if(string.IsNullOrEmpty(gemwww.error))
						{
							// The caller gets the password only after the gem count has been
							// saved. An empty string means one of the two requests failed.
							onComplete(password);
						}
						else
						{
							onComplete(string.Empty);	// 失敗
						}
					});
				}
				else
				{
					onComplete(string.Empty);	// 失敗
				}
			});

		}

		/// <summary>
		/// 機種変更［反映時］
		/// 申請時に登録したUserIdをデータサーバから取得し、再登録する。
		/// </summary>
		/// <param name="password">パスワード</param>
		/// <param name="onComplete">処理終了後のアクセス先</param>
		public void ChangeExecute(string password, System.Action<bool, string> onComplete)
		{
			if (!this.initialized) return;

			Dictionary<string, string> post = new Dictionary<string, string>();
			// No user id is sent here; the server finds it from the password and returns it.
			post["bundleid"] = this.bundleId;
			post["password"] = password;
			post["device"] = ServerConfig.DeviceType.android.ToString();

			Debug.Log("bundleid:" + post["bundleid"]);

			string url = string.Format("{0}{1}", "https://games.example/api/", "common/devicechangeexecute.php");
			Restful.Instance.POST(url, post, (WWW www) =>
			{
				// The checks run in order: transport error, then empty body, then
				// "invalid_password", then "value=". Each failure reports a message through
				// onComplete(false, ...).
				if (!string.IsNullOrEmpty(www.error))
				{
					// [Error] message
					onComplete(false, "[エラー]" + www.text);
				}
				else if (string.IsNullOrEmpty(www.text))
				{
					// ??? 応答が無い
					onComplete(false, "エラーが発生しました。機種変更を中断します。");
				}
				else if (www.text.IndexOf("invalid_password") >= 0)
				{
					// 無効なパスワード
					onComplete(false, "パスワードが違います");
				}
				else if (www.text.IndexOf("value=") >= 0)
				{
					// パスワードが一致した返答

					// [Receive] value=[USERID]
					string[] datas = www.text.Split('=');
					// The user id is whatever follows the first '=' in the reply, for example
					// "value=ab-12" gives "ab-12".
					string userid = datas[1];

						// ユーザーデータを取得する
					post["pw"] = string.Empty;
					// From here on, post carries bundleid, password, device, pw and this userid,
					// and both later requests send it.
					post["userid"] = userid;

					 string coinurl = string.Format("{0}{1}", "https://games.example/api/", "common/getgembalance.php");
					 Restful.Instance.POST(coinurl, post, (WWW coinwww) =>
					 {

						// The balance reply is read as "key=N". An error, a reply with no '=' or a
						// value that is not an integer aborts the change before anything is
						// deleted.
						string[] coindatas = coinwww.text.Split('=');
						int gems;
						if (!string.IsNullOrEmpty(coinwww.error) || coindatas.Length < 2 || !int.TryParse(coindatas[1], out gems))
						{
							onComplete(false, "エラーが発生しました。機種変更を中断します。");
							return;
						}

						post["pw"] = string.Empty;

						string deleteurl = string.Format("{0}{1}", "https://games.example/api/", "common/devciechangedelete.php");
						// The server record is deleted before anything is saved locally, so a
						// failed delete leaves this device's user id and gems unchanged.
						Restful.Instance.POST(deleteurl, post, (WWW deletewww) =>
 						{
							// Set(gems, false, false) replaces only the paid pool with the server
							// balance and leaves the free pool as it was.
							if(string.IsNullOrEmpty(deletewww.error))
							{

						        // 新UserIdを登録
								UserIdManager.Instance.UpdateUserId(userid);
								
								// データを更新
								GemManager.Instance.Set(gems, false, false);

						        // 機種変更に成功
								onComplete(true, "機種変更に成功しました。再起動します。");
							}
							else
							{
								onComplete(false, "[エラー]" + deletewww.text);
							}

						});
					 });
				}
				else
				{
					// 想定外の応答
					onComplete(false, "エラーが発生しました。機種変更を中断します。");
				}
			});
		}


	}
}
