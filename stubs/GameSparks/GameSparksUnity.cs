// Stand-in for the GameSparks backend SDK's scene object (the SDK is not in the repository). The start puts it in
// scene 0 next to GameSparksManager; its Start starts the SDK, which reports GS.GameSparksAvailable on the next
// frame (see GSServerStandIn).
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
	public class GameSparksUnity : MonoBehaviour
	{
		void Start()
		{
			GSServerStandIn.Start();
		}
	}
}
