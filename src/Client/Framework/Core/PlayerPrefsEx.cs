/*
 * Thin wrappers over Unity PlayerPrefs for ints, strings and LitJson-serialized lists. A setter
 * forces a disk write only when save is true, while DeleteAll always forces one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Core
{
    /// <summary>
    /// PlayerPrefs の拡張。save が true ならすぐに書き込む
    /// </summary>
    public static class PlayerPrefsEx
    {
        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value, bool save = false)
        {
            PlayerPrefs.SetInt(key, value);
            if (save)
            {
                PlayerPrefs.Save();
            }
        }

        public static void AddInt(string key, int value, bool save = false)
        {
            // This is a read-modify-write, and a missing key counts as 0, so AddInt("k", 3) on a
            // new key stores 3.
            SetInt(key, GetInt(key) + value, save);
        }

        // 無いキーは "" を返す
        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static void SetString(string key, string value, bool save = false)
        {
            PlayerPrefs.SetString(key, value);
            if (save)
            {
                PlayerPrefs.Save();
            }
        }

        // リストは JSON で保存する
        public static List<T> GetList<T>(string key)
        {
            string json = GetString(key);
            // A missing key and an empty stored string both yield a new empty list instead of
            // null.
            if (string.IsNullOrEmpty(json))
            {
                return new List<T>();
            }
            // The stored JSON must deserialize as a list of T.
            return LitJson.JsonMapper.ToObject<List<T>>(json);
        }

        public static void SetList<T>(string key, List<T> list)
        {
            // No save flag is passed, so no immediate PlayerPrefs.Save is requested for lists.
            SetString(key, LitJson.JsonMapper.ToJson(list));
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
            // Clearing is followed by an immediate Save, unlike the setters' default.
            PlayerPrefs.Save();
        }
    }
}
