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

		internal void Complete()
		{
			isDone = true;
			progress = 1f;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(int buildIndex) { this.buildIndex = buildIndex; }
		public int buildIndex { get; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return Engine.activeScene; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestLoad(sceneBuildIndex, true); }
	}
}
