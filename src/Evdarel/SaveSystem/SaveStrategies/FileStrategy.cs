/*
 * Stores each save type as its own file in one directory, named from a fixed prefix, the save
 * type's text and a fixed suffix. Reading and writing go through the serializer inherited from the
 * base strategy. Each operation runs synchronously and invokes its callback before returning, and
 * the existence check scans the directory for any file whose path matches that naming pattern.
 */
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SerializeMethods;
using Evdarel.SaveSystem.SType;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public class FileStrategy : BaseSaveStrategy
    {
        private readonly string _saveDirectory;
        private const string _filePrefix = "Save.";
        private const string _fileSuffix = ".bin";

        public FileStrategy(string saveDirectory, ISerializeMethod saveMethod) : base(saveMethod)
        {
            _saveDirectory = saveDirectory;
        }

        public override void SaveFileExists(Action<CallbackData<bool>> callback)
        {
            var files = Directory.GetFiles(_saveDirectory);

            // The pattern is matched against the full paths returned by GetFiles. For example,
            // "/saves/Save.Game.bin" matches, because ".+" accepts any non-empty text between
            // prefix and suffix.
            var regex = new Regex(Regex.Escape(_filePrefix) + ".+" + Regex.Escape(_fileSuffix));
            callback(new CallbackData<bool>(ResultState.Successful, files.Any(file => regex.IsMatch(file))));
        }

        public override void Save(SaveType saveType, IDictionary<string, object> map, Action<CallbackData<object>> callback)
        {
            // A null map is rejected as LogicError before any file is created or truncated.
            if (ReferenceEquals(map, null))
            {
                callback(new CallbackData<object>(ResultState.LogicError, null));
                return;
            }

            // FileMode.Create overwrites an existing file. Exceptions from the serializer are not
            // caught here, unlike in Load.
            using (var fs = new FileStream(BuildFileName(saveType), FileMode.Create))
            {
                SaveMethod.Save(map, fs);
            }

            callback(new CallbackData<object>(ResultState.Successful, null));
        }

        public override void Load(SaveType saveType, IDictionary<string, Type> typeMap, Action<CallbackData<IDictionary<string, object>>> callback)
        {
            var fileName = BuildFileName(saveType);
            // A missing file is reported as NonExistent rather than as an error.
            if (!File.Exists(fileName))
            {
                callback(new CallbackData<IDictionary<string, object>>(ResultState.NonExistent, null));
                return;
            }

            Dictionary<string, object> map;
            using (var fs = new FileStream(fileName, FileMode.Open))
            {
                // Any exception while deserializing is reported as Corrupt; the using block still
                // closes the stream on that early return.
                try
                {
                    map = LoadFromStream(fs, typeMap);
                }
                catch (Exception)
                {
                    callback(new CallbackData<IDictionary<string, object>>(ResultState.Corrupt, null));
                    return;
                }
            }
            
            callback(new CallbackData<IDictionary<string, object>>(ResultState.Successful, map));
        }

        public override void Delete(SaveType saveType, Action<CallbackData<object>> callback)
        {
            var fileStats = BuildFileName(saveType);

            // Deleting a file that does not exist still reports Successful.
            if (File.Exists(fileStats))
            {
                File.Delete(fileStats);
            }

            callback(new CallbackData<object>(ResultState.Successful, null));
        }

        /// <summary>
        /// For directory "/saves" and a save type whose text is "Game", this yields
        /// "/saves/Save.Game.bin" on a system using '/' as separator.
        /// </summary>
        private string BuildFileName(SaveType saveType)
        {
            var builder = new StringBuilder();
            builder.Append(_saveDirectory);
            builder.Append(Path.DirectorySeparatorChar);
            builder.Append(_filePrefix);
            builder.Append(saveType);
            builder.Append(_fileSuffix);
            return builder.ToString();
        }
    }
}
