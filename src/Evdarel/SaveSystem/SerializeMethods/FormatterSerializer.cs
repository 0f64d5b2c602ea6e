using System;
using System.IO;
using System.Linq;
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

		public FormatterSerializer() : this(new BinaryFormatter { Binder = new SavedTypesBinder() })
		{
		}

		/// <summary>
		/// Lets the formatter build only what the save system saves: the game's own types, primitives,
		/// strings and the generic collections of them. A file naming any other type fails to load.
		/// </summary>
		private class SavedTypesBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				var type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsSaved(type))
				{
					throw new SerializationException("Not a saved type: " + typeName);
				}
				return type;
			}

			private static bool IsSaved(Type type)
			{
				if (type.IsArray)
				{
					return IsSaved(type.GetElementType());
				}
				if (type.IsGenericType && !type.GetGenericArguments().All(IsSaved))
				{
					return false;
				}
				return type.Assembly == typeof(FormatterSerializer).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(object)
					|| (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
			}
		}

		public IFormatter Serializer { get; set; }

		public void Save(object data, Stream stream)
		{
			Serializer.Serialize(stream, data);
		}

		public object Load(Stream stream, Type type)
		{
			return Serializer.Deserialize(stream);
		}

		public T Load<T>(Stream stream, Type type)
		{
			return (T)Load(stream, type);
		}
	}
}
