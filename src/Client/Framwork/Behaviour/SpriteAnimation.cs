using System.Collections.Generic;
using UnityEngine;

// 名前空間の綴り (Framwork, Behaviour) は呼び出し側 (TitleScene) のまま
namespace Client.Framwork.Behaviour
{
    /// <summary>
    /// スプライトのコマ送り。読み込んだコマはシート名ごとに全体で使い回す
    /// </summary>
    public class SpriteAnimation : MonoBehaviour
    {
        private static Dictionary<string, Sprite[]> spriteCache = new Dictionary<string, Sprite[]>();

        public static void ClearSpriteCache()
        {
            spriteCache.Clear();
        }
    }
}
