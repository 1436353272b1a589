/*
 * Exposes the touch count and hit-tests the first touch, treating each RectTransform's
 * anchoredPosition and sizeDelta as a screen rectangle.
 */
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.InputDevice
{
    /// <summary>
    /// タッチ入力
    /// </summary>
    public class InputManager : GameSingleton<InputManager>
    {
        public int touchCount
        {
            get { return Input.touchCount; }
        }

        /// <summary>
        /// 最初のタッチの位置に矩形 (anchoredPosition を中心に sizeDelta) が掛かる UI のうち、最後に作られた物。無ければ null
        /// </summary>
        public GameObject GetTouchGameObject(Camera camera)
        {
            if (Input.touchCount == 0)
            {
                return null;
            }
            Vector2 point = Input.GetTouch(0).position;
            GameObject touched = null;
            // Later matches overwrite earlier ones, so the result follows FindObjectsOfType order,
            // which covers only active objects.
            foreach (var rect in FindObjectsOfType<RectTransform>())
            {
                Vector2 offset = point - rect.anchoredPosition;
                // Example: a rect at (480, 88) sized 160 by 120 matches a touch at (540, 130),
                // because 60*2 <= 160 and 42*2 <= 120.
                if (Mathf.Abs(offset.x) * 2 <= rect.sizeDelta.x && Mathf.Abs(offset.y) * 2 <= rect.sizeDelta.y)
                {
                    touched = rect.gameObject;
                }
            }
            return touched;
        }
    }
}
