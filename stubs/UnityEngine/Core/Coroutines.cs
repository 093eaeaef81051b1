// Stand-in for the engine's coroutines and invokes (engine not in the repository): Coroutine, the
// yield instructions and the scheduler that steps every running coroutine once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal Routine routine;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float seconds;
		float until = -1f;
		public WaitForSecondsRealtime(float time) { seconds = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0f) until = Time.realtimeSinceStartup + seconds;
				return Time.realtimeSinceStartup < until;
			}
		}
	}

	enum Phase { Update, Fixed, EndOfFrame }

	/// <summary>One running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
	sealed class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator root;
		public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public readonly Coroutine handle = new Coroutine();
		public bool done;
		public Phase phase;
		public int frame;          // the frame in which it last yielded
		public float until = -1f;  // WaitForSeconds: scaled time to wait for
		public Routine waitFor;
		public AsyncOperation waitOp;

		public bool Ready(Phase p)
		{
			if (p != phase || (phase == Phase.Update && frame >= Time.frames)) return false;
			if (waitFor != null) return waitFor.done;
			if (waitOp != null) return waitOp.isDone;
			return Time.scaledTime >= until;
		}
	}

	/// <summary>Runs coroutines and invokes on the frame loop (see EngineHost.Step).</summary>
	static class Scheduler
	{
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		sealed class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

		public static Coroutine Start(MonoBehaviour owner, IEnumerator e)
		{
			if (e == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, root = e };
			r.handle.routine = r;
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		/// <summary>Runs the coroutine up to its next yield and records what that yield waits for.</summary>
		static void Advance(Routine r)
		{
			while (!r.done)
			{
				IEnumerator top = r.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(r); return; }
				if (r.done) return;
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { Complete(r); return; }
					continue;
				}
				object y = top.Current;
				r.phase = Phase.Update; r.frame = Time.frames; r.until = -1f; r.waitFor = null; r.waitOp = null;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (y is WaitForSeconds s) r.until = Time.scaledTime + s.seconds;
				else if (y is WaitForFixedUpdate) r.phase = Phase.Fixed;
				else if (y is WaitForEndOfFrame) r.phase = Phase.EndOfFrame;
				else if (y is Coroutine c) r.waitFor = c.routine;
				else if (y is AsyncOperation op) r.waitOp = op;
				return;
			}
		}

		static void Finish(Routine r)
		{
			r.done = true;
			routines.Remove(r);
		}

		/// <summary>A coroutine that ran to its end resumes at once the coroutines waiting for it.</summary>
		static void Complete(Routine r)
		{
			Finish(r);
			foreach (Routine w in routines.ToArray())
				if (w.waitFor == r && !w.done) Advance(w);
		}

		/// <summary>Resumes every coroutine whose wait in this phase is over.</summary>
		internal static void Resume(Phase p)
		{
			foreach (Routine r in routines.ToArray())
				if (!r.done && r.Ready(p)) Advance(r);
		}

		public static void Stop(MonoBehaviour owner, Coroutine c) { if (c?.routine != null && c.routine.owner == owner) Finish(c.routine); }
		public static void Stop(MonoBehaviour owner, IEnumerator e) { StopWhere(r => r.owner == owner && r.root == e); }
		public static void StopAll(MonoBehaviour owner) { StopWhere(r => r.owner == owner); }
		static void StopWhere(Predicate<Routine> match) { foreach (Routine r in routines.FindAll(match)) Finish(r); }

		public static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, time = Time.scaledTime + time, repeat = repeat });
		}
		public static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }

		/// <summary>Calls the invokes that are due; each repeating one is called once a frame at most.</summary>
		internal static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.time > Time.scaledTime) continue;
				if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
				Messages.CallByName(i.owner, i.method);
			}
		}

		/// <summary>Drops what a destroyed or deactivated script was running.</summary>
		internal static void Forget(MonoBehaviour owner, bool invokesToo)
		{
			StopAll(owner);
			if (invokesToo) CancelInvoke(owner, null);
		}

		internal static void Clear() { routines.Clear(); invokes.Clear(); }
	}
}
