/*
 * Defers loading: the Load methods only queue work, and the next Update runs the whole queue. It
 * stores audio clips by path and sprite sheets as name-to-sprite maps, then runs and drops every
 * callback registered through ResourcesLoaded. Get and GetSprite read only what has already been
 * loaded, so callers wait for that callback before reading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Core
{
    /// <summary>
    /// Resources からの読み込み。Load* で積んだ物を次の Update で読み、全部読めたら ResourcesLoaded のコールバックを呼ぶ
    /// </summary>
    public class ResourceManager : GameSingleton<ResourceManager>
    {
        /// <summary>
        /// Each entry is one deferred load, and Update drains the queue completely.
        /// </summary>
        private Queue<Action> loadQueue = new Queue<Action>();
        /// <summary>
        /// Callbacks fire once, in the first Update after they are added, even if no load was
        /// queued.
        /// </summary>
        private List<Action> onLoadedList = new List<Action>();
        private Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
        private Dictionary<string, Dictionary<string, Sprite>> spriteSheets = new Dictionary<string, Dictionary<string, Sprite>>();

        public void LoadAudioClips(string path)
        {
            loadQueue.Enqueue(() =>
            {
                AudioClip clip = Resources.Load<AudioClip>(path);
                // A missing clip is only logged and not stored, so Get returns null for that path.
                if (clip == null)
                {
                    Debug.LogWarning("ResourceManager : " + path + " がありません");
                    return;
                }
                assets[path] = clip;
            });
        }

        public void LoadSpriteSheets(string path)
        {
            loadQueue.Enqueue(() =>
            {
                var sheet = new Dictionary<string, Sprite>();
                foreach (Sprite sprite in Resources.LoadAll<Sprite>(path))
                {
                    // Sprites that share a name overwrite one another within a sheet.
                    sheet[sprite.name] = sprite;
                }
                // Loading the same path again replaces its whole sheet.
                spriteSheets[path] = sheet;
            });
        }

        public void ResourcesLoaded(Action onLoaded)
        {
            onLoadedList.Add(onLoaded);
        }

        public T Get<T>(string path) where T : UnityEngine.Object
        {
            UnityEngine.Object asset;
            // Returns null both when the path was never loaded and when the stored asset is not a
            // T.
            return assets.TryGetValue(path, out asset) ? asset as T : null;
        }

        public Sprite GetSprite(string sheetPath, string spriteName)
        {
            Dictionary<string, Sprite> sheet;
            Sprite sprite;
            // Null is returned when either the sheet or the sprite name is unknown.
            if (spriteSheets.TryGetValue(sheetPath, out sheet) && sheet.TryGetValue(spriteName, out sprite))
            {
                return sprite;
            }
            return null;
        }

        private void Update()
        {
            while (loadQueue.Count > 0)
            {
                loadQueue.Dequeue()();
            }
            // The list is swapped before calling, so callbacks registered from inside a callback
            // run on the next Update rather than changing this loop.
            var callbacks = onLoadedList;
            onLoadedList = new List<Action>();
            foreach (Action onLoaded in callbacks)
            {
                onLoaded();
            }
        }
    }
}
