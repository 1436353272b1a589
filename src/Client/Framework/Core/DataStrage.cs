/*
 * Per-object key-value store of boxed values. SetParam overwrites any existing entry under the
 * key, and the typed getters return a default when the key is absent. Destroying the component
 * clears every entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Framework.Core
{
    public class DataStrage : MonoBehaviour
    {
        private Dictionary<string, object> dataList = new Dictionary<string, object>();

        public void OnDestroy()
        {
            Clear();
        }

        public void RemoveKey(string key)
        {
            dataList.Remove(key);
        }

        public void Clear()
        {
            dataList.Clear();
        }

        public void SetParam<T>(string key, T value)
        {
            this.dataList[key] = value;
        }

        public bool GetParamBool(string key)
        {
            return this.GetParam(key, false);
        }

        public int GetParamInt(string key)
        {
            return this.GetParam(key, 0);
        }

        public float GetParamFloat(string key)
        {
            return this.GetParam(key, 0f);
        }

        public string GetParamString(string key)
        {
            return this.GetParam(key, string.Empty);
        }

        public UnityEngine.Object GetParamObject(string key)
        {
            return this.GetParam<UnityEngine.Object>(key, null);
        }

        public T GetParam<T>(string key, T def)
        {
            // The cast unboxes to the exact type, so an int stored and then read with
            // GetParamFloat throws InvalidCastException; only a missing key yields the default.
            return dataList.ContainsKey(key) ? (T)dataList[key] : def;
        }
    }
}
