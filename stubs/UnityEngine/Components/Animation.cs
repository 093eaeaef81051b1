// Stand-in for UnityEngine's Animator and AudioSource (engine not in the repository): nothing is
// animated or heard; host side, each keeps what it was asked to do so a run or a test can read it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>Host side: every state played, in order, and the bool parameters set.</summary>
		public readonly List<string> played = new List<string>();
		public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void Play(string stateName) { played.Add(stateName); }
		public void SetBool(string name, bool value) { bools[name] = value; }
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Host side: how many times Play was called.</summary>
		public int playCount;

		public void Play() { playCount++; }
	}
}
