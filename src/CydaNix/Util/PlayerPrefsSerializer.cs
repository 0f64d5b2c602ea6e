/*
 * Saves objects to the game's player prefs as Base64 text of BinaryFormatter output and reads them
 * back. Save writes the encoded string under a key. Load returns null when nothing is stored, and
 * otherwise decodes and deserializes the string through the same shared formatter, whose binder
 * limits which types can come back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace CydaNix.Util
{
    public class PlayerPrefsSerializer
    {

        /// <summary>
        /// Save and Load share this formatter, so the binder applies to every load.
        /// </summary>
        public static BinaryFormatter bf = new BinaryFormatter { Binder = new SaveSetBinder() };

        /// <summary>
        /// Lets the formatter build only the option sets that the game saves here, so a stored
        /// value naming any other type fails to load instead of being constructed.
        /// </summary>
        class SaveSetBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(Evdarel.Display.DisplayOptionsSaveSet).FullName)
                    return typeof(Evdarel.Display.DisplayOptionsSaveSet);
                if (typeName == typeof(Evdarel.Audio.AudioOptionSaveSet).FullName)
                    return typeof(Evdarel.Audio.AudioOptionSaveSet);
                throw new SerializationException("Not a saved option set: " + typeName);
            }
        }

        public PlayerPrefsSerializer()
        {
        }

        public static void Save(string prefKey, object serializableObject)
        {
            MemoryStream s = new MemoryStream();
            bf.Serialize(s, serializableObject);

            // Player prefs hold strings, so the binary stream is stored as Base64.
            string serData = Convert.ToBase64String(s.ToArray());
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetString(prefKey, serData);
        }

        public static object Load(string prefKey)
        {
            string serializedData = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString(prefKey, string.Empty);
            // A missing key yields the empty default, so it reads as null.
            if (serializedData == string.Empty)
                return null;

            // Text that is not valid Base64 throws FormatException here.
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(serializedData));

            // Returns an untyped object that the caller must cast.
            return bf.Deserialize(stream);
        }
    }
}
