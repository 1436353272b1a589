// UniGif (GIF 読み込みライブラリ) の代役: SkiaSharp で GIF を 1 フレームずつ Texture2D に展開する。
// この版は progress (0..1) を受け取る改造版の呼び方に合わせている。
using System;
using System.Collections;
using System.Collections.Generic;
using SkiaSharp;
using UnityEngine;

public class UniGif
{
    public class GifTexture
    {
        public Texture2D m_texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec)
        {
            m_texture2d = texture2d;
            m_delaySec = delaySec;
        }
    }

    // 1 フレームずつ yield しながら展開し、終わったら callback (フレーム, ループ回数, 幅, 高さ) を呼ぶ
    public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<float> progress, Action<List<GifTexture>, int, int, int> callback,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        var list = new List<GifTexture>();
        // Any image SkiaSharp can decode is accepted here, not only GIF as in UniGif.
        using (var codec = SKCodec.Create(new SKMemoryStream(bytes)))
        {
            if (codec == null)
            {
                if (debugLog) Debug.Log("UniGif: not a GIF");
                yield break;
            }
            SKImageInfo info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            int count = Math.Max(1, codec.FrameCount);
            for (int i = 0; i < count; i++)
            {
                using (var bitmap = new SKBitmap(info))
                {
                    codec.GetPixels(info, bitmap.GetPixels(), new SKCodecOptions(i));
                    var texture = new Texture2D(info.Width, info.Height) { filterMode = filterMode, wrapMode = wrapMode, name = "frame" + i };
                    texture.LoadRawTextureData(bitmap.Bytes);
                    texture.Apply();
                    float delay = codec.FrameCount > 0 ? codec.FrameInfo[i].Duration / 1000f : 0;
                    list.Add(new GifTexture(texture, delay));
                }
                if (debugLog) Debug.Log("UniGif: frame " + (i + 1) + "/" + count);
                progress?.Invoke((i + 1) / (float)count);
                yield return null;
            }
            callback?.Invoke(list, codec.RepetitionCount, info.Width, info.Height);
        }
    }
}
