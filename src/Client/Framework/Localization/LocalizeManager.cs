/*
 * Loads the text table lazily on the first lookup and keeps it until Initialize clears it. A key
 * resolves to the device language's text, with English as the fallback, and is formatted when
 * arguments are given.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Localization
{
    /// <summary>
    /// 言語ごとの文言。Resources/Localization/texts.json の { "キー": { "en": "...", "jp": "..." } } から読む
    /// </summary>
    public class LocalizeManager : GameSingleton<LocalizeManager>
    {
        private const string TextPath = "Localization/texts";

        /// <summary>
        /// Null means the table is not loaded yet; the Texts getter fills it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> texts;

        private Dictionary<string, Dictionary<string, string>> Texts
        {
            get
            {
                if (texts == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>(TextPath);
                    // A missing file gives an empty table, so every lookup then returns the empty
                    // string.
                    texts = asset == null
                        ? new Dictionary<string, Dictionary<string, string>>()
                        : LitJson.JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(asset.text);
                }
                return texts;
            }
        }

        public override void Initialize()
        {
            texts = null;
        }

        /// <summary>
        /// 端末の言語の短い名前 ("en", "jp", "kr")
        /// </summary>
        public string GetCurrentShortLang()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese: return "jp";
                case SystemLanguage.Korean: return "kr";
                // Every language other than Japanese and Korean maps to "en".
                default: return "en";
            }
        }

        /// <summary>
        /// キーの文言。引数があれば string.Format で埋める。無いキーは ""
        /// </summary>
        public string GetText(string key, params object[] args)
        {
            Dictionary<string, string> entry;
            if (!Texts.TryGetValue(key, out entry))
            {
                return "";
            }
            string text;
            // Falls back to "en" when the device language has no text. For example, on a Korean
            // device with only "en" and "jp" present, the "en" text is used.
            if (!entry.TryGetValue(GetCurrentShortLang(), out text) && !entry.TryGetValue("en", out text))
            {
                return "";
            }
            // With no arguments the text is returned as is, so braces in it are never parsed by
            // string.Format.
            return args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
