// Stand-in for UnityEngine.PlayerPrefs (engine not in the repository): the preferences are a JSON
// object of strings in playerprefs.json under Application.persistentDataPath. The scripts only read
// them, so nothing here writes the file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		public static string GetString(string key)
		{
			string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			if (!File.Exists(file)) return "";
			var prefs = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
			return prefs != null && prefs.TryGetValue(key, out string v) ? v : "";
		}
	}
}
