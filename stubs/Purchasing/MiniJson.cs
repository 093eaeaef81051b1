// Stand-in for Unity Purchasing's MiniJson (package not in the repository): the same reader as
// the MiniJSON stand-in, giving Dictionary<string, object>, List<object>, string, long, double,
// bool or null; broken JSON gives null.
namespace UnityEngine.Purchasing
{
	public static class MiniJson
	{
		public static object JsonDecode(string json)
		{
			return Facebook.MiniJSON.Json.Deserialize(json);
		}
	}
}
