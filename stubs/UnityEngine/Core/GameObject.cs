// Stand-in for UnityEngine.GameObject (engine not in the repository): a named, tagged object that
// holds components, exactly one of them its Transform, and can be switched active or inactive. A
// placeholder (EngineHost.Placeholder) gives a blank component of a type it lacks when asked for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool persistent;   // DontDestroyOnLoad (looked at on the root)
		[NonSerialized] internal bool isAsset;      // a loaded resource / template: never live, never updated
		[NonSerialized] internal bool placeholder;  // stands for a scene object or prefab whose content is unknown
		internal bool active = true;
		string objectTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			this.components.Add(new Transform { gameObject = this });
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return objectTag; } set { objectTag = value; } }
		public bool CompareTag(string tag) { return objectTag == tag; }

		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy
		{
			get { return active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

		internal Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		/// <summary>A placeholder lacking a concrete component type gives a blank one (see EngineHost.Placeholder).</summary>
		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			if (c == null && placeholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = EngineHost.AddBlank(this, typeof(T));
			return (T)(object)c;
		}

		public static GameObject Find(string name) { return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.LiveObjects().FirstOrDefault(g => g.objectTag == tag && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
	}
}
