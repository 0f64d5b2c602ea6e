/*
 * Keeps each save type in Unity PlayerPrefs as a Base64 string of the serialized map, under the
 * prefix plus "." plus the type. A single control string under the prefix plus "ControlKey"
 * records which types have been saved. The existence check only asks whether that control string
 * is non-empty. Save appends the type to it and Delete removes it.
 */
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SerializeMethods;
using Evdarel.SaveSystem.SType;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public class PlayerPrefsStrategy : BaseSaveStrategy
    {
        public PlayerPrefsStrategy(string prefix, ISerializeMethod saveMethod) : base(saveMethod) {
            _prefix = prefix;
            _controlKey = _prefix + "ControlKey";
        }

        readonly string _prefix;
        readonly string _controlKey;

        public override void SaveFileExists(Action<CallbackData<bool>> callback) {
            callback(new CallbackData<bool>(ResultState.Successful, !string.IsNullOrEmpty(PlayerPrefs.GetString(_controlKey, string.Empty))));
        }

        public override void Save(SaveType saveType, IDictionary<string, object> map, Action<CallbackData<object>> callback) {
            // Add control key for all new save types.
            var controlData = PlayerPrefs.GetString(_controlKey, string.Empty);
            // Types are concatenated with no separator. For example, saving Game then Options
            // gives "GameOptions", and a type whose text already occurs in the string is not
            // appended again.
            if (!controlData.Contains(saveType))
            {
                PlayerPrefs.SetString(_controlKey, controlData + saveType);
            }

            // The control key is updated before this check, so a save rejected for a null map
            // still makes SaveFileExists report true.
            if (ReferenceEquals(map, null))
            {
                callback(new CallbackData<object>(ResultState.LogicError, null));
                return;
            }

            using (var memoryStream = new MemoryStream())
            {
                SaveMethod.Save(map, memoryStream);
                memoryStream.Flush();
                memoryStream.Position = 0;

                // PlayerPrefs holds strings, so the serialized bytes are stored as Base64 text.
                PlayerPrefs.SetString(_prefix + "." + saveType, Convert.ToBase64String(memoryStream.ToArray()));
            }

            callback(new CallbackData<object>(ResultState.Successful, null));
        }

        public override void Load(SaveType saveType, IDictionary<string, Type> typeMap, Action<CallbackData<IDictionary<string, object>>> callback)
        {
            var str = PlayerPrefs.GetString(_prefix + "." + saveType);
            // A key that was never set reads back as empty and is reported as NonExistent.
            if (string.IsNullOrEmpty(str))
            {
                callback(new CallbackData<IDictionary<string, object>>(ResultState.NonExistent, null));
                return;
            }

            Dictionary<string, object> map;
            // Decoding happens outside the try below, so text that is not valid Base64 throws here
            // instead of being reported as Corrupt.
            var bytes = Convert.FromBase64String(str);

            using (var memoryStream = new MemoryStream(bytes))
            {
                try
                {
                    map = LoadFromStream(memoryStream, typeMap);
                }
                catch
                {
                    callback(new CallbackData<IDictionary<string, object>>(ResultState.Corrupt, null));
                    return;
                }
            }

            callback(new CallbackData<IDictionary<string, object>>(ResultState.Successful, map));
        }

        public override void Delete(SaveType saveType, Action<CallbackData<object>> callback) {
            var controlData = PlayerPrefs.GetString(_controlKey, string.Empty);
            if (controlData.Contains(saveType))
            {
                // Only the first occurrence is cut, using the type text's length. For example,
                // "GameOptions" minus Options removes 7 characters from index 4, leaving "Game".
                controlData = controlData.Remove(controlData.IndexOf(saveType), saveType.ToString().Length);
                PlayerPrefs.SetString(_controlKey, controlData);
            }

            // DeleteKey runs even when the type was not in the control string, and the result is
            // always Successful.
            PlayerPrefs.DeleteKey(_prefix + "." + saveType);

            callback(new CallbackData<object>(ResultState.Successful, null));
        }
    }
}
