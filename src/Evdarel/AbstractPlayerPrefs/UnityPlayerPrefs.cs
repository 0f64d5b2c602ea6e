/*
 * Implements IPlayerPrefs by passing each call straight to Unity's PlayerPrefs with the same key
 * and value, and keeps no state of its own.
 */
using UnityEngine;

namespace Evdarel.AbstractPlayerPrefs
{
    public class UnityPlayerPrefs : IPlayerPrefs
    {
        public UnityPlayerPrefs() { }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public float GetFloat(string key, float defaultValue = 0.0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// When the key is missing and the caller gives no default, this returns a two-character
        /// string of quotation marks, not an empty string.
        /// </summary>
        public string GetString(string key, string defaultValue = "\"\"")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public void DeleteAll()
        {
            // Removes every key in Unity's store, whereas SaveSystemPlayerPrefs.DeleteAll restores
            // its defaults.
            PlayerPrefs.DeleteAll();
        }

        public void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
