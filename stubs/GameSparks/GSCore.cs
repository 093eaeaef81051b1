// Stand-in for the GameSparks backend SDK's core types (GS, GSData, GSRequestData, typed responses); the SDK is
// not in the repository. GSData keeps its JSON in a Newtonsoft.Json JObject. See GSServerStandIn for the server side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	/// <summary>The SDK's state. Available once the SDK object (GameSparksUnity) has started and a server handler is set.</summary>
	public static class GS
	{
		public static Action<bool> GameSparksAvailable;

		public static bool Available { get { return GSServerStandIn.Initialised && GSServerStandIn.Handler != null; } }

		/// <summary>True after an authentication response without errors that carries a userId.</summary>
		public static bool Authenticated { get; internal set; }

		/// <summary>Forgets the authentication.</summary>
		public static void Reset()
		{
			Authenticated = false;
		}
	}

	/// <summary>A JSON object.</summary>
	public class GSData
	{
		internal readonly JObject Obj;

		internal GSData(JObject obj)
		{
			Obj = obj ?? new JObject();
		}

		/// <summary>Compact JSON of the object.</summary>
		public string JSON { get { return Obj.ToString(Formatting.None); } }

		public string GetString(string key)
		{
			return (string)(Obj[key] as JValue);
		}

		internal GSData GetGSData(string key)
		{
			var o = Obj[key] as JObject;
			return o == null ? null : new GSData(o);
		}

		internal List<GSData> GetGSDataList(string key)
		{
			var a = Obj[key] as JArray;
			return a == null ? new List<GSData>() : a.OfType<JObject>().Select(o => new GSData(o)).ToList();
		}

		internal static GSData Parse(string json)
		{
			// Dates stay strings, so JSON gives back what was parsed.
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return new GSData(JObject.Load(reader));
		}

		internal GSData Copy()
		{
			return new GSData((JObject)Obj.DeepClone());
		}

		public override string ToString()
		{
			return JSON;
		}
	}

	/// <summary>A JSON object built by the client for a request.</summary>
	public class GSRequestData : GSData
	{
		public GSRequestData() : base(new JObject())
		{
		}

		public GSRequestData AddString(string key, string value)
		{
			Obj[key] = value;
			return this;
		}

		public GSRequestData AddNumber(string key, long value)
		{
			Obj[key] = value;
			return this;
		}

		public GSRequestData AddNumber(string key, double value)
		{
			Obj[key] = value;
			return this;
		}
	}

	/// <summary>A response read from the JSON the server answered: "error" (errors) and "scriptData".</summary>
	public class GSTypedResponse
	{
		internal readonly GSData Data;

		internal GSTypedResponse(GSData data)
		{
			Data = data ?? new GSData(null);
		}

		public bool HasErrors { get { return Errors != null; } }

		public GSData Errors
		{
			get
			{
				JToken t = Data.Obj["error"];
				if (t == null || t.Type == JTokenType.Null) return null;
				return new GSData(t as JObject ?? new JObject { ["error"] = t });
			}
		}

		public GSData ScriptData { get { return Data.GetGSData("scriptData"); } }
	}
}
