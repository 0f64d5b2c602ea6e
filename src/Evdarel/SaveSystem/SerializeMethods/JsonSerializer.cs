/*
 * Writes and reads save data as UTF-8 JSON text, storing primitives as bare text instead. A
 * private contract resolver exposes every instance field and property, public or not, and marks
 * each one readable and writable. This lets private state round-trip without attributes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Evdarel.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Evdarel.SaveSystem.SerializeMethods
{
	public class JsonSerializer : ISerializeMethod
	{
		private readonly JsonSerializerSettings _settings;

		public JsonSerializer()
		{
			_settings = new JsonSerializerSettings
			{
				ContractResolver = new AllFieldsContractResolver()
			};
		}

		public void Save(object data, Stream stream)
		{
			string content;

			// Primitives are written with ToString, so the integer 42 becomes the text 42; Load
			// parses such text back through SerializationUtils.
			if (TypeUtils.IsPrimitive(data))
			{
				content = data.ToString();
			}
			else
			{
				content = JsonConvert.SerializeObject(data, _settings);
			}
			
			// Encoding.UTF8.GetBytes emits no byte-order mark, and Save leaves the stream open for
			// the caller.
			var contentAsBytes = System.Text.Encoding.UTF8.GetBytes(content);

			stream.Write(contentAsBytes, 0, contentAsBytes.Length);
		}

		/// <inheritdoc />
		public object Load(Stream stream, Type type)
		{
			string content;
			// Disposing the reader also closes the passed stream, so the stream cannot be read
			// again after Load.
			using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
			{
				content = reader.ReadToEnd();
			}

			object data;
			// Load chooses by the requested type while Save chooses by the value, so both must
			// agree on whether the data is primitive.
			if (TypeUtils.IsPrimitive(type))
			{
				data = SerializationUtils.ConvertStringToPrimitive(content, type);
			}
			else
			{
				data = JsonConvert.DeserializeObject(content, type, _settings);
			}

			return data;
		}

		public T Load<T>(Stream stream, Type type)
		{
			return (T)Load(stream, type);
		}

		private class AllFieldsContractResolver : DefaultContractResolver
		{
			protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				var props = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.Select(p => CreateProperty(p, memberSerialization))
					.Union(type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
						.Select(f => CreateProperty(f, memberSerialization)))
					.ToList();
			
			
				// Forcing both flags lets Json.NET read and assign members that are private or
				// lack a public accessor.
				props.ForEach(p =>
				{
					p.Writable = true;
					p.Readable = true;
				});
				return props;
			}
		}
	}
}
