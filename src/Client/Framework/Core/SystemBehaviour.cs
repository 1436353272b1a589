/*
 * Base class for game components. It caches the Transform, resets the local transform, toggles
 * whether the object is active, and supplies the FindOrCreate lookup that GameSingleton and
 * SceneSingleton rely on.
 */
using UnityEngine;

namespace Client.Framework.Core
{
    /// <summary>
    /// ゲームのコンポーネントの基底
    /// </summary>
    public class SystemBehaviour : MonoBehaviour
    {
        private Transform _cachedTransform;

        public Transform cachedTransform
        {
            get
            {
                if (_cachedTransform == null)
                {
                    // Fetched once and reused for the later transform operations.
                    _cachedTransform = transform;
                }
                return _cachedTransform;
            }
        }

        /// <summary>
        /// 位置、回転、拡大を初期値に戻す
        /// </summary>
        public void InitializeTransform()
        {
            cachedTransform.localPosition = Vector3.zero;
            cachedTransform.localRotation = Quaternion.identity;
            cachedTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Empty hook; MasterManager and LocalizeManager override it to drop their cached data.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Virtual so that subclasses can add work when they are shown or hidden.
        /// </summary>
        public virtual void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public bool IsActive()
        {
            // activeSelf reflects only this object's own flag, not whether a parent is inactive.
            return gameObject.activeSelf;
        }

        // シングルトン用: シーンにあればそれを、無ければ作る
        protected static T FindOrCreate<T>() where T : SystemBehaviour
        {
            // FindObjectOfType looks only at active objects; if none is found, a new GameObject
            // named after T is created.
            T found = FindObjectOfType<T>();
            return found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>();
        }
    }
}
