/*
 * Keeps a fade value that Update moves linearly between two ends over the given time. Load starts
 * a fade-out, and when a fade ends with a scene pending, that scene is loaded. FadeIn and FadeOut
 * always restart from their own endpoint rather than from the current alpha.
 */
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Scene
{
    /// <summary>
    /// シーンの切り替えと画面のフェード。alpha 0 で画面が見え、1 で真っ暗
    /// </summary>
    public class SceneManager : GameSingleton<SceneManager>
    {
        public float alpha { get; private set; }

        private float from;
        private float to;
        private float fadeTime;
        private float elapsed;
        private bool fading = false;
        /// <summary>
        /// The scene waiting for the current fade to end; null when there is none.
        /// </summary>
        private string nextScene;

        public void FadeIn(float time, string transitionName)
        {
            _Fade(1f, 0f, time);
        }

        public void FadeOut(float time, string transitionName)
        {
            _Fade(0f, 1f, time);
        }

        public bool IsFading()
        {
            return fading;
        }

        /// <summary>
        /// フェードアウトしてからシーンを読み込む (途中で別のフェードが始まっても、それが終わったら読み込む)。読み込んだシーンが FadeIn する
        /// </summary>
        public void Load(string sceneName, float fadeTime, string transitionName)
        {
            Debug.Log("SceneManager.Load " + sceneName);
            FadeOut(fadeTime, transitionName);
            // _Fade leaves nextScene untouched, so any fade that finishes while it is set ends by
            // loading this scene.
            nextScene = sceneName;
        }

        private void _Fade(float from, float to, float time)
        {
            this.from = from;
            this.to = to;
            this.fadeTime = time;
            elapsed = 0f;
            alpha = from;
            fading = true;
        }

        private void Update()
        {
            if (!fading)
            {
                return;
            }
            elapsed += Time.deltaTime;
            // Example: a 0.5 s fade-out after 0.2 s gives Lerp(0, 1, 0.4) = 0.4. A time of zero or
            // less jumps straight to the target, and Lerp clamps t once elapsed passes fadeTime.
            alpha = Mathf.Lerp(from, to, fadeTime <= 0f ? 1f : elapsed / fadeTime);
            if (elapsed < fadeTime)
            {
                return;
            }
            if (nextScene == null)
            {
                // With no scene pending, the fade ends and alpha stays at its target.
                fading = false;
                return;
            }
            // 読み込みが済む次のフレームまではフェード中のまま (待っているシーンが二度 Load しないように)
            Application.LoadLevel(nextScene);
            // Cleared so that the next Update, still fading and already past fadeTime, ends the
            // fade instead of loading again.
            nextScene = null;
        }
    }
}
