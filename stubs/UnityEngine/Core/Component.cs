// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (engine not in the repository):
// a part of a GameObject; a Behaviour can be enabled and disabled.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] GameObject owner;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string tag) { return owner.CompareTag(tag); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		[NonSerialized] internal bool awoken, isOn, started, startQueued;
		[NonSerialized] internal Messages messages;

		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; if (gameObject != null) Engine.Refresh(this); }
		}
	}
}
