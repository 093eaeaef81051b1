// Stand-in for FullSerializer's fsJsonParser and fsJsonPrinter (library not in the repository):
// JSON text to fsData and back through Newtonsoft.Json. Parse throws on broken JSON.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	public static class fsJsonParser
	{
		public static fsData Parse(string input)
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				JToken token = JToken.ReadFrom(reader);
				if (reader.Read())
					throw new JsonReaderException("Unexpected text after the JSON value at position " + reader.LinePosition);
				return new fsData(token);
			}
		}
	}

	public static class fsJsonPrinter
	{
		public static string CompressedJson(fsData data)
		{
			return data.Token.ToString(Formatting.None);
		}
	}
}
