// Stand-in for UnityEngine.Resources (engine not in the repository): the game's art and prefabs are
// not in the repository, so Load returns a blank placeholder named after the path (the same one for
// the same path and type): a blank template object for GameObject, a blank object with the component
// for a component type, a new blank asset otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object found) && found) return found;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset = null;
			if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				Engine.makingAsset = true;
				try
				{
					GameObject go = EngineHost.Placeholder(name);
					asset = systemTypeInstance == typeof(GameObject) ? go : go.AddComponent(systemTypeInstance);
				}
				finally { Engine.makingAsset = false; }
			}
			else if (!systemTypeInstance.IsAbstract)
			{
				asset = (Object)Cloner.New(systemTypeInstance);
				asset.name = name;
			}
			return loaded[key] = asset;
		}

		internal static void Clear() { loaded.Clear(); }
	}
}
