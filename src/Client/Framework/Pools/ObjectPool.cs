/*
 * Instantiates a fresh copy of a prefab on every call and can return a component from the copy's
 * root; no instances are kept for reuse.
 */
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Pools
{
    /// <summary>
    /// プレハブからオブジェクトを作る
    /// </summary>
    public class ObjectPool : SceneSingleton<ObjectPool>
    {
        public GameObject CreateGameObject(GameObject prefab)
        {
            return Instantiate(prefab);
        }

        public T CreateGameObject<T>(GameObject prefab) where T : Component
        {
            // GetComponent searches only the root object, so this returns null when T sits only on
            // a child.
            return CreateGameObject(prefab).GetComponent<T>();
        }
    }
}
