// Stand-in for UnityEngine.JsonUtility (engine not in the repository): ToJson writes the fields the
// engine's serializer stores (public and [SerializeField] ones, no properties); like the engine it
// writes "{}" for a value that is not an object (a list, an array, a number).
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class FieldsOnly : DefaultContractResolver
		{
			protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type t)
			{
				return new System.Collections.Generic.List<MemberInfo>(Cloner.SerializedFields(t));
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsOnly(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj)
		{
			if (obj == null || obj is string || obj is IEnumerable || obj.GetType().IsPrimitive) return obj == null ? "" : "{}";
			return JsonConvert.SerializeObject(obj, settings);
		}
	}
}
