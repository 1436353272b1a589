using UnityEngine;
using System;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;

namespace Client.Framework.Server
{
	/// <summary>
	/// Lobiマネージャー
	/// </summary>
    public class LobiManager : GameSingleton<LobiManager>
	{
			/// <summary>
			/// 保存先
			/// </summary>
			private enum SaveKey
			{
				LobiUserName,
			}
		/// <summary>
		/// 入力中のユーザーネーム
		/// </summary>
		private string tempName;

		/// <summary>
		/// ユーザー名を更新完了した時の処理
		/// </summary>
		private System.Action onUpdatedName = () => {};

		
		/// <summary>
		/// Lobiアカウントにサインアップ
		/// </summary>
		public void Signup()
		{
		}
		
		/// <summary>
		/// ランキング送信
		/// </summary>
		/// <param name="rankingId">ランキングID</param>
		/// <param name="value">スコア</param>
		public void SendScore(string rankingId, int value)
		{
		}

		/// <summary>
		/// 送信結果
		/// </summary>
		/// <param name="result">成功=0</param>
		private void SendedScoreCallback(string result)
		{
		}
	
	
		/// <summary>
		/// Lobiを使用できるかどうか
		/// </summary>
		/// <returns><c>true</c>, if ready was ised, <c>false</c> otherwise.</returns>
		public bool IsReady(){
			return false;
		}

		/// <summary>
		/// ランキングページ表示
		/// ※初回時はユーザー名を入力する
		/// </summary>
		public void ShowRankingPage()
		{
			// Lobiの利用ができない
			if(!this.IsReady()) return;

			// ユーザーネームが入力されていないかあるいは空なら名前入力画面へ遷移
			if(string.IsNullOrEmpty(PlayerPrefsEx.GetString(SaveKey.LobiUserName.ToString()))) {
				this.onUpdatedName = this.ShowRankingPage;
				this.ShowInputDialog();
			}else{
				this.onUpdatedName = null;
			}
		}

		/// <summary>
		/// ユーザー名を変更する時の処理（Lobi側)
		/// </summary>
		public void UpdateUserName()
		{
			if(!this.IsReady()) return;

			this.onUpdatedName = null;
			this.ShowInputDialog();
		}

		/// <summary>
		/// 入力ダイアログを表示
		/// </summary>
		private void ShowInputDialog()
		{

             DialogManager.Instance.ShowInputDialog(
			    "プレイヤー名を入力してください（後からメニュー画面から変更ができます）",
			     PlayerPrefsEx.GetString(SaveKey.LobiUserName.ToString()),
				(int result, string name) =>
				{
					// ユーザー名を入力せずLobiの表示を行おうとしたら一緒面に戻る
					if (result == 0)
					{
						this.onUpdatedName = null;
					}
					else
					{
						// ユーザー名の更新
						this.SetName(name);
					}
				}
			);
		}

		/// <summary>
		/// ユーザー名を入力した時の処理
		/// </summary>
		/// <param name="name">Name.</param>
		public void SetName(string name)
		{
			Debug.Log("SetName:" + name);
			this.tempName = name;
		}

		/// <summary>
		/// ユーザー名を入力して返ってきた時の処理
		/// </summary>
		/// <param name="message">Message.</param>
		public void UpdateUserNameCallback(string message)
		{

		}
	}
}
