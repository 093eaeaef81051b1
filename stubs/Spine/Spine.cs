// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity; not in the repository): nothing is
// drawn. A skeleton's data holds the animations a host adds (a blank skeleton has none); the animation
// state keeps, per track, the animation set and the ones queued behind it, by name, and moves down the
// queue as the engine's simulated time passes. GetCurrent(track) reports what plays now.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public Animation(string name, float duration) { Name = name; Duration = duration; }

		public string Name { get; private set; }
		public float Duration { get; set; }
	}

	public class SkeletonData
	{
		public readonly List<Animation> Animations = new List<Animation>();

		public Animation FindAnimation(string animationName) { return Animations.Find(a => a.Name == animationName); }
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data) { Data = data; }

		public SkeletonData Data { get; private set; }
	}

	public class TrackEntry
	{
		internal float start;

		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public TrackEntry Next { get; internal set; }
	}

	public class AnimationState
	{
		readonly SkeletonData data;
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public AnimationState(SkeletonData data) { this.data = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return tracks[trackIndex] = Entry(animationName, loop, Time.time);
		}

		/// <summary>Queues after the last entry of the track: a delay above 0 counts from the start of that
		/// entry, 0 or less from its end. On an empty track it starts after the delay.</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) return tracks[trackIndex] = Entry(animationName, loop, Time.time + System.Math.Max(delay, 0f));
			while (last.Next != null) last = last.Next;
			return last.Next = Entry(animationName, loop, last.start + (delay > 0f ? delay : last.Animation.Duration + delay));
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			return tracks[trackIndex] = new TrackEntry { Animation = new Animation("<empty>", 0f), start = Time.time };
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			if (!tracks.TryGetValue(trackIndex, out entry)) return null;
			while (entry.Next != null && entry.Next.start <= Time.time) entry = entry.Next;
			return tracks[trackIndex] = entry;
		}

		TrackEntry Entry(string animationName, bool loop, float start)
		{
			// A name the skeleton data does not hold still plays, as a zero-length animation.
			Animation animation = data.FindAnimation(animationName) ?? new Animation(animationName, 0f);
			return new TrackEntry { Animation = animation, Loop = loop, start = start };
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour { }

	public class SkeletonGraphic : UnityEngine.UI.Graphic
	{
		SkeletonData skeletonData;
		AnimationState animationState;
		Skeleton skeleton;

		public SkeletonData SkeletonData { get { return skeletonData ?? (skeletonData = new SkeletonData()); } }
		public AnimationState AnimationState { get { return animationState ?? (animationState = new AnimationState(SkeletonData)); } }
		public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton(SkeletonData)); } }
	}
}
