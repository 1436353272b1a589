/*
 * Thin setters for the play scene's text panel. Each writes one UI property, except SetBg, which
 * also hides the picture object for a null sprite and shows it otherwise.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.UI
{
    /// <summary>
    /// プレイシーンの文章のパネル (背景色、背景の絵、文字)
    /// </summary>
    public class ScenarioContainer : SystemBehaviour
    {
        [SerializeField]
        private Image back;

        [SerializeField]
        private Image bg;

        [SerializeField]
        private Text text;

        public void SetText(string text)
        {
            this.text.text = text;
        }

        public void SetTextColor(Color color)
        {
            text.color = color;
        }

        public void SetBackColor(Color color)
        {
            back.color = color;
        }

        public void SetBg(Sprite sprite)
        {
            bg.sprite = sprite;
            bg.gameObject.SetActive(sprite != null);
        }
    }
}
