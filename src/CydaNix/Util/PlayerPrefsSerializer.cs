/*
 * Stores any serializable object under a PlayerPrefs key by binary-serializing it with one shared
 * formatter and saving the bytes as a Base64 string. Load reverses this and returns null for a
 * missing or empty entry.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace CydaNix.Util
{
    public class PlayerPrefsSerializer
    {

        public static BinaryFormatter bf = new BinaryFormatter();

        public PlayerPrefsSerializer()
        {
        }

        public static void Save(string prefKey, object serializableObject)
        {
            MemoryStream s = new MemoryStream();
            bf.Serialize(s, serializableObject);

            // Base64 is needed because the prefs store only strings.
            string serData = Convert.ToBase64String(s.ToArray());
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetString(prefKey, serData);
        }

        public static object Load(string prefKey)
        {
            string serializedData = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString(prefKey, string.Empty);
            // A missing key yields the empty default, so callers get null instead of a
            // deserialization error. They must cast the result themselves.
            if (serializedData == string.Empty)
                return null;

            MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedData));

            return bf.Deserialize(stream);
        }
    }
}
