// Stand-in for UnityEngine.MonoBehaviour (engine not in the repository): the base of game scripts.
// The frame loop (EngineHost.cs) calls Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable and OnDestroy by name; coroutines and invokes run on the same loop (Coroutines.cs).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
		public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
		/// <summary>As in the engine this stops only coroutines started by name, and no script starts one by name.</summary>
		public void StopCoroutine(string methodName) { }
		public void StopAllCoroutines() { Scheduler.StopAll(this); }

		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.Invoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
	}
}
