// Stand-in for DOTween (DG.Tweening; not in the repository): a small working tween engine with the
// calls the scripts make. Tweens run on the engine's frame loop through a hidden runner object
// ("[DOTween]", kept across scenes and made again after the engine is reset), start on the frame after
// they are made, ease out (quadratic) as DOTween does by default, and stop when their target is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal float duration, elapsed;
		bool started;

		/// <summary>Applies the eased fraction t (0..1); returns false when the target is gone.</summary>
		internal abstract bool Apply(float t, bool first);

		internal bool Step(float deltaTime)
		{
			bool first = !started;
			started = true;
			elapsed = System.Math.Min(elapsed + deltaTime, duration);
			float t = duration > 0f ? elapsed / duration : 1f;
			return Apply(t * (2f - t), first) && elapsed < duration;
		}
	}

	public abstract class Tweener : Tween { }

	class MoveTweener : Tweener
	{
		internal Transform target;
		internal Vector3 from, to;
		internal bool snapping;

		internal override bool Apply(float t, bool first)
		{
			if (target == null) return false;
			if (first) from = target.position;
			Vector3 v = from + (to - from) * t;
			target.position = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
			return true;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			var tween = new MoveTweener { target = target, to = endValue, duration = duration, snapping = snapping };
			TweenRunner.Add(tween);
			return tween;
		}
	}

	class TweenRunner : MonoBehaviour
	{
		static TweenRunner instance;
		static readonly List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween tween)
		{
			if (instance == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				instance = go.AddComponent<TweenRunner>();
			}
			tweens.Add(tween);
		}

		void Update()
		{
			foreach (Tween tween in tweens.ToArray())
				if (!tween.Step(Time.deltaTime)) tweens.Remove(tween);
		}
	}
}
