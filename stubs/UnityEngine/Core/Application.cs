// Stand-in for UnityEngine.Application (engine not in the repository): the data folder, the connectivity
// and the platform (Android, which the game is built for) come from EngineHost settings; OpenURL only logs the address.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = EngineHost.DataPath;
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "gin-rummy-game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }

		public static RuntimePlatform platform { get { return EngineHost.Platform; } }

		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
