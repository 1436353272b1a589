/*
 * Moves the container to the given center and puts each arrow one tile away from it, following the
 * offsets in the order up, down, left, right.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.View.Common
{
    /// <summary>
    /// 道の最後のマスの上下左右に出す矢印 (次になぞれるマス)
    /// </summary>
    public class SlideArrowContainer : SceneSingleton<SlideArrowContainer>
    {
        // 上、下、左、右
        [SerializeField]
        private List<RectTransform> arrowList = new List<RectTransform>();

        public void SetPosition(Vector2 center, Vector2 tileSize)
        {
            ((RectTransform)cachedTransform).anchoredPosition = center;
            // For example, center (100, 50) and tile (32, 32) put the up arrow at (100, 82) and
            // the left arrow at (68, 50).
            var offsets = new[] { new Vector2(0f, tileSize.y), new Vector2(0f, -tileSize.y), new Vector2(-tileSize.x, 0f), new Vector2(tileSize.x, 0f) };
            // Only four offsets exist, so the list must hold at most four arrows, in offset order.
            for (int i = 0; i < arrowList.Count; i++)
            {
                arrowList[i].anchoredPosition = center + offsets[i];
            }
        }
    }
}
