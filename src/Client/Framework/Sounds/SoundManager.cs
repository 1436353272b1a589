using UnityEngine;
using System.IO;
using Client.Framework.Core;
using System.Collections.Generic;
using System.Linq;

namespace Client.Framework.Sounds
{
	/// <summary>
	/// サウンドマネージャ
	/// 
	/// 基本BGM１、SE８で扱う
	/// </summary>
	public class SoundManager : GameSingleton<SoundManager>
	{
		/// <summary>
		/// サウンドの保存場所（Resourcesフォルダ以下）
		/// </summary>
		[SerializeField] string SoundBasePath = "Sounds";
		
		/// <summary>
		/// BGMの保存場所（サウンドフォルダ以下）
		/// </summary>
		[SerializeField] string BGMPath = "BGM";
		
		
		/// <summary>
		/// SEの保存場所（サウンドフォルダ以下）
		/// </summary>
		[SerializeField] string SEPath = "SE";
		
		
		/// <summary>
		/// SEバンク数
		/// </summary>
		[SerializeField] const int SEBankCount = 8;
		
		/// <summary>
		/// BGMのオーディオソース
		/// </summary>
		AudioSource BGMsource;
		
		/// <summary>
		/// SEのオーディオソース
		/// </summary>
		AudioSource[] SEsources = new AudioSource[SEBankCount];

		/// <summary>
		/// 次にSEを鳴らす事ができるまでのインターバル
		/// </summary>
		int[] seIntervals;
		
		/// <summary>
		/// BGMのリソース記録
		/// </summary>
		Dictionary<string, AudioClip> BGM = new Dictionary<string, AudioClip>();

		/// <summary>
		///  現在読み込まれているBGM名
		/// </summary>
		public string currentBGM = string.Empty;

		/// <summary>
		/// SEのリソース記録
		/// </summary>
		Dictionary<string, AudioClip> SEClip = new Dictionary<string, AudioClip>();

		/// <summary>
		/// SE
		/// </summary>
		Dictionary<string, int> playingSEDict = new Dictionary<string, int>();	// 再生中かどうかの判定
		
		/// <summary>
		/// 音量設定
		/// </summary>
		public SoundVolume volume = new SoundVolume();
		
		/// <summary>
		/// BGMのロード
		/// </summary>
		/// <param name="bgm_files">BGMファイル拡張子なし</param>
		public void LoadBGM(params string[] bgm_files)
		{
			foreach (string file in bgm_files)
			{
				// ResourceDataのBGMフォルダアクセスまでを記録
				ResourceManager.Instance.LoadAudioClips(Path.Combine(this.SoundBasePath, Path.Combine(this.BGMPath, file)));
			}
		}
		
		
		/// <summary>
		/// BGMのセット(記録するだけで演奏はしない)
		/// </summary>
		/// <param name="bgm_files">BGM file.</param>
		public void SetBGM(params string[] bgm_files)
		{
			foreach (string file in bgm_files)
			{
				#if UNITY_EDITOR
				if( this.SoundBasePath.IndexOf("Resources/")>=0){
					Debug.LogError(this.SoundBasePath + " << パスの最初にResources/が含まれています。Resources/以降を記載してください。");
				}
				#endif
				
				if (!BGM.ContainsKey(file))
				{
					BGM[file] = ResourceManager.Instance.Get<AudioClip>(Path.Combine(this.SoundBasePath, Path.Combine(this.BGMPath, file)));
				}
			}
		}
		
		/// <summary>
		/// BGMの演奏
		/// </summary>
		/// <param name="file">File.</param>
		public void PlayBGM(string file, bool force = false)
		{
			if (!BGM.ContainsKey(file))
			{
				Debug.Log("BGM[" + file + "] がありません");
				return;
			}

			//　強制再生OFF and 現在選んでしてるサウンドが一緒の場合は変えない
			if (!force && this.BGMsource.clip == BGM[file]) return;

			this.currentBGM = file;
			
			BGMsource.clip = BGM[file];
			BGMsource.Play();
		}
		
		/// <summary>
		/// BGMの停止
		/// </summary>
		public void StopBGM()
		{
			BGMsource.Stop();
			BGMsource.clip = null;
		}
		
		public void FadeOutBGM(float interval)
		{
			StartCoroutine(this._FadeOutBGM(interval));
		}

		// Update が音量を戻した後で、interval 秒かけて下げてから止める。その BGM が止められるか替えられたらやめる
		System.Collections.IEnumerator _FadeOutBGM(float interval)
		{
			AudioClip clip = BGMsource.clip;
			for (float time = 0f; time < interval; time += Time.deltaTime)
			{
				if (BGMsource.clip != clip) yield break;
				BGMsource.volume = this.volume.BGM * (1f - time / interval);
				yield return null;
			}
			StopBGM();
		}
		
		
		/// <summary>
		///SE のロード
		/// </summary>
		/// <param name="se_files">File.</param>
		public void LoadSE(params string[] se_files)
		{
			foreach (string file in se_files)
			{
				// ResourceDataのSEフォルダアクセスまでを記録
				ResourceManager.Instance.LoadAudioClips(Path.Combine(this.SoundBasePath, Path.Combine(this.SEPath, file)));
			}
			
		}
		
		
		/// <summary>
		/// SEのセット(記録するだけで演奏はしない)
		/// </summary>
		/// <param name="se_files">SE file.</param>
		public void SetSE(params string[] se_files)
		{
			foreach (string file in se_files)
			{
				#if UNITY_EDITOR
				if( this.SoundBasePath.IndexOf("Resources/") >= 0){
					Debug.LogError(this.SoundBasePath + " << パスの最初にResources/が含まれています。Resources/以降を記載してください。");
				}
				#endif
				
				if (!this.SEClip.ContainsKey(file))
				{
					this.SEClip[file] = ResourceManager.Instance.Get<AudioClip>(Path.Combine(this.SoundBasePath, Path.Combine(this.SEPath, file)));
				}
			}
		}
		
		/// <summary>
		/// SEの演奏
		/// </summary>
		/// <param name="file">File.</param>
		public void PlaySE(string file, int intervalFrame = 0)
		{
			if (!this.SEClip.ContainsKey(file))
			{
				Debug.Log("SE[" + file + "] がありません");
				return;
			}

			// 再生の間隔をあける時は再生中か判定する
			if (intervalFrame > 0)
			{
				if (this.playingSEDict.ContainsKey(file))
				{
					return;
				}
				else
				{
					this.playingSEDict[file] = intervalFrame;
				}
			}


			foreach (AudioSource source in this.SEsources)
			{
				if (!source.isPlaying)
				{
					source.clip = this.SEClip[file];
					source.Play();
					break;
				}
			}
		}
		
		/// <summary>
		/// 鳴っている全てのSEを停止(Destroyは通常するべきではありません・・・)
		/// </summary>
		public void StopSE()
		{
			foreach (AudioSource source in this.SEsources)
			{
				source.Stop();
				source.clip = null;
			}
		}
		
		
		// Use this for initialization	
		void Start()
		{
			BGMsource = this.gameObject.AddComponent<AudioSource>();
			BGMsource.loop = true;
			
			this.seIntervals = new int[this.SEsources.Length];
			
			for (int i = 0; i < this.SEsources.Length; i++){
				this.SEsources[i] = this.gameObject.AddComponent<AudioSource>();
			}
		}


		
		// Update is called once per frame
		void Update()
		{
			// クールタイム更新
			for (int i = 0; i < this.SEsources.Length; i++)
			{
				this.seIntervals[i]--;
				if (this.seIntervals[i] < 0)
				{
					this.seIntervals[i] = 0;
				}
			}

			// 音量の更新
			if (this.volume.update)
			{
				BGMsource.mute = this.volume.Mute;
				foreach (var t in this.SEsources) t.mute = this.volume.Mute;
				BGMsource.volume = this.volume.BGM;
				foreach (var t in this.SEsources) t.volume = this.volume.SE;
			}


			// SEのポーズ時間を更新
			string[] keys = this.playingSEDict.Keys.ToArray();
			foreach (string fileName in keys)
			{
				this.playingSEDict[fileName]--;
				if (this.playingSEDict[fileName] <= 0)
				{
					this.playingSEDict.Remove(fileName);
				}
			}
		}
	}
	
	
	
	[System.Serializable]
	public class SoundVolume
	{
		/// <summary>
		/// BGM音量更新情報保存先
		/// </summary>
		const string SaveBGMKey = "SoundBGMVolume";
		
		/// <summary>
		/// SE音量更新情報保存先
		/// </summary>
		const string SaveSEKey = "SoundSEVolume";
		
		/// <summary>
		/// Voice音量更新情報保存先
		/// </summary>
		const string SaveVoiceKey = "SoundVoiceVolume";
		
		const string SaveMuteKey = "SoundMute";
		
		/// <summary>
		/// audiosourseのupdate必要フラグ
		/// </summary>
		public bool update = false;
		
		/// <summary>
		/// BGM sound volue 
		/// </summary>
		float bgm = 0f;
		public float BGM{
			get { return this.bgm; }
			set {
				this.bgm = value;
				this.update = true;
				Client.Framework.Core.PlayerPrefsEx.SetInt(SaveBGMKey, (int)(this.bgm*100));
			}
		}
		
		/// <summary>
		/// SE sound volue
		/// </summary>
		float se = 0f;
		public float SE{
			get { return this.se; }
			set {
				this.se = value;
				this.update = true;
				Client.Framework.Core.PlayerPrefsEx.SetInt(SaveSEKey, (int)(this.se*100));
			}
		}
		
		/// <summary>
		/// Voice sound volue
		/// </summary>
		float voice= 0f;
		public float Voice{
			get { return this.voice; }
			set {
				this.voice = value;
				this.update = true;
				Client.Framework.Core.PlayerPrefsEx.SetInt(SaveVoiceKey, (int)(this.voice*100));
			}
		}
		
		bool mute;
		public bool Mute{
			get { return this.mute; }
			set {
				Debug.Log("Set Mute : " + value);
				this.mute = value;
				this.update = true;
				Client.Framework.Core.PlayerPrefsEx.SetInt(SaveMuteKey, this.mute ? 1 : 0);
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// セーブ値を現在の値を取得
			this.Update();
		}


		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			this.bgm = Client.Framework.Core.PlayerPrefsEx.GetInt(SaveBGMKey, 0) * 0.01f;
			this.se = Client.Framework.Core.PlayerPrefsEx.GetInt(SaveSEKey, 0) * 0.01f;
			this.voice = Client.Framework.Core.PlayerPrefsEx.GetInt(SaveVoiceKey, 0) * 0.01f;
			this.mute = Client.Framework.Core.PlayerPrefsEx.GetInt(SaveMuteKey, 0) == 1 ? true : false;
			
			this.update = true;
		}
	}
	
}
