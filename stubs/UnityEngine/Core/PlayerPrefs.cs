// Stand-in for UnityEngine.PlayerPrefs (engine not in the repository): string preferences kept
// as JSON in playerprefs.json under Application.persistentDataPath, written when set and on Save().
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				string file = File;
				if (prefs == null || loadedFrom != file)
				{
					loadedFrom = file;
					prefs = System.IO.File.Exists(file)
						? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(file)) ?? new Dictionary<string, string>()
						: new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out string v) ? v : defaultValue;
		}
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs)); }
	}
}
