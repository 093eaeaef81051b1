// Stand-in for UnityEngine.SceneManagement and UnityEngine.AsyncOperation (engine not in the
// repository): scenes are the ones registered with EngineHost.RegisterScene; a load happens at the
// end of the frame that asks for it.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			isDone = true;
			progress = 1f;
			completed?.Invoke(this);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
		public int buildIndex { get; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return Engine.activeScene; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex, false); }
		public static void LoadScene(string sceneName) { Engine.RequestLoad(Engine.SceneIndex(sceneName), false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestLoad(sceneBuildIndex, true); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(Engine.SceneIndex(sceneName), true); }

		internal static void RaiseLoaded(Scene scene) { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); }
	}
}
