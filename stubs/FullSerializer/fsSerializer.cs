// Stand-in for FullSerializer's fsSerializer (library not in the repository): turns objects into
// fsData and back by handing on to Newtonsoft.Json with FullSerializer's rules: public instance
// fields (not properties, not [NonSerialized]), enums as their names, null fields written as null;
// unknown keys are ignored and missing keys keep the value the constructor gave.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
	public class fsSerializer
	{
		static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new PublicFieldsResolver(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
		});

		public fsResult TrySerialize(Type storageType, object instance, out fsData data)
		{
			try
			{
				data = new fsData(instance == null ? JValue.CreateNull() : JToken.FromObject(instance, Json));
				return fsResult.Success;
			}
			catch (Exception e)
			{
				data = new fsData(JValue.CreateNull());
				return fsResult.Fail("Serializing " + storageType + " failed", e);
			}
		}

		public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
		{
			try
			{
				if (result != null && data.Token is JObject obj)
				{
					using (JsonReader reader = obj.CreateReader())
						Json.Populate(reader, result);
				}
				else
				{
					result = data.Token.ToObject(storageType, Json);
				}
				return fsResult.Success;
			}
			catch (Exception e)
			{
				return fsResult.Fail("Deserializing " + storageType + " failed", e);
			}
		}

		class PublicFieldsResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				List<JsonProperty> properties = new List<JsonProperty>();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (field.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					JsonProperty property = CreateProperty(field, memberSerialization);
					property.Readable = true;
					property.Writable = !field.IsInitOnly;
					properties.Add(property);
				}
				return properties;
			}
		}
	}
}
