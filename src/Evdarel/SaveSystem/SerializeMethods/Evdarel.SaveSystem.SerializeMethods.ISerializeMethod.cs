/*
 * ISerializeMethod writes an object to a Stream and reads it back, either untyped or as T.
 */
using System;
using System.IO;

namespace Evdarel.SaveSystem.SerializeMethods
{
    public interface ISerializeMethod
    {
        void Save(object data, Stream stream);
        object Load(Stream stream, Type type);
        T Load<T>(Stream stream, Type type);
    }
}
