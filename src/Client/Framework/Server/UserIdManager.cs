/*
 * Supplies the player's user id. Initialize reads it from PlayerPrefsEx or, when none is saved,
 * asks the server to create one and saves it. onComplete is called in every case, including a
 * failed request, which leaves userId empty. Other managers read userId once Initialize has
 * finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;

namespace Client.Framework.Server
{
	public class UserIdManager : GameSingleton<UserIdManager>
	{
		private enum SaveKey
		{
			UserId
		}

		private bool initalized = false;
		public UserIdManager()
		{
		}
		
		public string userId{ get; private set; }

		/// <summary>
		/// Hyphens are removed, so "ab-12-3" gives "ab123".
		/// </summary>
		public string userNumberId { get { return this.userId.Replace("-", string.Empty); } }

		public void Initialize(string bundleId, System.Action onComplete)
		{
			// Later calls do nothing but call onComplete.
			if (this.initalized)
			{
				onComplete();
				return;
			}
			
			this.userId = PlayerPrefsEx.GetString(SaveKey.UserId.ToString());
			if (string.IsNullOrEmpty(this.userId))
			{
				Dictionary<string, string> post = new Dictionary<string, string>();
				post["bundleid"] = bundleId;
				
				string url = string.Format("{0}{1}", "https://games.example/api/", "common/create_userid.php");

				Restful.Instance.POST(url, post, (WWW www) =>
					{
						// The new id is the text after the first '=' of a "value=" reply; it is
						// saved at once so later launches reuse it.
						if (www.isDone && string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text) && www.text.IndexOf("value=") >= 0)
						{
							// [Receive] value=[USERID]
							string[] datas = www.text.Split('=');
							this.userId = datas[1];

							Debug.Log("UserIdController : [New Create User] = " + this.userId);

							this.UpdateUserId(this.userId);
							
							this.initalized = true;
							
							onComplete();
						}
						else
						{
							// A failed request still marks the manager as initialized, so userId
							// stays empty and no retry happens on later calls.
							this.initalized = true; 
							onComplete();
						}
					});
			}
			else
			{
				// 保存されていたらそれを使う
				Debug.Log("UserIdController : [CurrentUserId] = " + this.userId);
				this.initalized = true; 
				onComplete();
			}
		}

		/// <summary>
		/// UserIdを更新する
		/// </summary>
		/// <param name="userId"></param>
		public void UpdateUserId(string userId)
		{
			// Only the stored value is written; the userId property in memory is left unchanged.
			PlayerPrefsEx.SetString(SaveKey.UserId.ToString(), userId);
		}



		private string CreateUserId()
		{
			System.DateTime date = System.DateTime.Now;
			int num = AMath.Rand(0, 99);
			// The id is the local time in "yyMMdd-HHmm-ss" form with the number from AMath.Rand(0,
			// 99) appended.
			return string.Format("{0}{1}", date.ToString("yyMMdd-HHmm-ss"), num);
		}
		

	}
}
