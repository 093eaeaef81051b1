// Stand-in for the Facebook SDK's MiniJSON parser (SDK not in the repository): reads JSON with
// Newtonsoft.Json into the shapes MiniJSON gives: Dictionary<string, object>, List<object>,
// string, long, double, bool and null. Broken JSON gives null, as MiniJSON does.
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					return ToPlain(JToken.ReadFrom(reader));
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
						dict[property.Name] = ToPlain(property.Value);
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
						list.Add(ToPlain(item));
					return list;
				case JTokenType.Integer:
					object value = ((JValue)token).Value;
					return value is long ? value : (object)(double)(BigInteger)value;
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Null:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
