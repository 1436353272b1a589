/*
 * Plays an animated GIF on the RawImage of the same GameObject. Load reads the file into memory,
 * and a UniGif coroutine converts it into frame textures; its callback stores a copy of the list
 * and sets loaded. Update then swaps the texture at a fixed frameRate and wraps back to the first
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

namespace Client.Framework.Behaviours
{

/// <summary>
/// gif画像再生用
/// 
/// <para>gif画像を読み込むと、遅延をかけながらフレーム単位のテクスチャをListに格納します</para>
/// </summary>
public class UniGifImageCustom : MonoBehaviour 
{
	/// <summary>
	/// gif画像をフレーム単位で切った画像のリスト
	/// </summary>
	private List<UniGif.GifTexture>			gifTextureList;
	
	// フレーム速度
	private float 							frameRate = 10f;
	
	/// <summary>
	/// 読み込み完了フラグ
	/// </summary>
	[HideInInspector]public bool			loaded{get; private set;}

	private RawImage						_image;
	/// <summary>
	/// Looks the RawImage up on first use and caches it.
	/// </summary>
	private RawImage image{
		get{
			if( _image == null ){
				_image = GetComponent<RawImage>();
			}
			return _image;
		}
	}

	// カレントフレーム
	private int currentFrame = 0;
	// 次のフレームまでの時間
	float interval = 0f;
	
	/// <summary>
	/// 指定したパスにあるgifファイルを読ませて、listにぶち込んでください
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="progress"></param>
	/// <param name="onCompleted"></param>
	public void Load( string path, Action<float> progress, Action onCompleted ){
		// A repeated Load after success reports full progress and completion at once, without
		// rereading the file.
		if( loaded )
		{
			progress(1f);
			onCompleted();
			return;
		}
		// A missing file still calls onCompleted while loaded stays false, so callers must check
		// loaded.
		if( ! File.Exists( path ) ){
			Debug.Log("UniGifImageCustom File["+path+"]がありません" );
			onCompleted();
			return;
		}
		
		FileStream fs = null;
		byte[] bin = null;
		try {
			// ストリームの作成
			fs = new FileStream( path, FileMode.Open, FileAccess.Read );
			bin = new byte[fs.Length];
			// gifファイルを流し込む
			fs.Read( bin, 0, bin.Length );
		} finally {
			if( fs != null ){
				fs.Close();
			}
		}
		
		// 変換完了まで
		StartCoroutine( UniGif.GetTextureListCoroutine( bin, progress, ( gifTexList,loopCount,width,height )=>{
			Debug.Log("コンバート完了" );
			// コピー
			gifTextureList = new List<UniGif.GifTexture>( gifTexList );
			currentFrame = 0;
			loaded = true;
			onCompleted();
			return;
		}, FilterMode.Bilinear, TextureWrapMode.Clamp, true ) );
		
	}

	void Update()
	{
		if( ! loaded ){ return; }
		if( gifTextureList == null ){ return; }
		if( gifTextureList.Count == 0 ){ return; }
		interval -= Time.deltaTime;
		// interval starts at zero, so the first frame shows on the first Update after loading;
		// after that, frames advance every 1/frameRate seconds, which is 0.1 s at the default of
		// 10.
		if( interval > 0f ){ return; }
		
		// フレーム更新
		image.texture = gifTextureList[currentFrame++].m_texture2d;
		if( currentFrame >= gifTextureList.Count ){
			currentFrame = 0;
		}
		interval = 1f / frameRate;
	}
}

}
