/*
 * Adapts any .NET IFormatter to the save system's serialize interface, defaulting to a
 * BinaryFormatter. Save writes the object graph to the stream, and Load reads one back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Evdarel.SaveSystem.SerializeMethods
{
	public class FormatterSerializer : ISerializeMethod
	{
		public FormatterSerializer(IFormatter formatter)
		{
			Serializer = formatter;
		}

		public FormatterSerializer() : this(new BinaryFormatter())
		{
		}

		public IFormatter Serializer { get; set; }

		public void Save(object data, Stream stream)
		{
			Serializer.Serialize(stream, data);
		}

		/// <summary>
		/// The type argument is not consulted; the stream contents decide which object comes back.
		/// </summary>
		public object Load(Stream stream, Type type)
		{
			return Serializer.Deserialize(stream);
		}

		/// <summary>
		/// Throws InvalidCastException when the restored object is not a T.
		/// </summary>
		public T Load<T>(Stream stream, Type type)
		{
			return (T)Load(stream, type);
		}
	}
}
