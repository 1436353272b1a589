/*
 * Starts animator states on the Animator attached to the same GameObject, either immediately or
 * with a short cross-fade.
 */
using UnityEngine;

namespace Client.Framework.Behaviours
{
    /// <summary>
    /// 同じオブジェクトの Animator のモーションを切り替える
    /// </summary>
    public class AnimationObserver : MonoBehaviour
    {
        /// <summary>
        /// The cross-fade length is passed to Animator.CrossFade as a normalized transition
        /// duration.
        /// </summary>
        private const float TransitionTime = 0.1f;

        public Animator animator
        {
            // Fetched again with GetComponent on every access; nothing is cached.
            get { return GetComponent<Animator>(); }
        }

        public void Play(string name)
        {
            animator.Play(name);
        }

        /// <summary>
        /// 今のモーションから滑らかに移る
        /// </summary>
        public void PlayTransition(string name)
        {
            animator.CrossFade(name, TransitionTime);
        }
    }
}
