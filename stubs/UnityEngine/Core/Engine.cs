// Stand-in for the engine's object life cycle (engine not in the repository): the live objects,
// Awake/OnEnable/Start/OnDisable/OnDestroy by method name, end-of-frame destruction and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>The engine messages a script type defines (the most derived method of each name).</summary>
	sealed class Messages
	{
		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
		public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationPause;
		internal static readonly object[] notPaused = { false };

		public static Messages For(Type t)
		{
			if (!cache.TryGetValue(t, out Messages m))
			{
				cache[t] = m = new Messages();
				foreach (FieldInfo f in typeof(Messages).GetFields()) f.SetValue(m, Find(t, f.Name, f.Name == "OnApplicationPause" ? 1 : 0));
			}
			return m;
		}

		static MethodInfo Find(Type t, string name, int parameters)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters) return m;
			return null;
		}

		/// <summary>Calls a message; an exception is logged as the engine logs it and the frame goes on.</summary>
		public static object Call(object target, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			return null;
		}

		/// <summary>Calls a method by name (Invoke), private and inherited ones included.</summary>
		public static void CallByName(object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null) Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
			else Call(target, m);
		}
	}

	static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Behaviour> startQueue = new List<Behaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> delayed = new List<KeyValuePair<Object, float>>();
		internal static int deferAwake;
		internal static bool makingAsset, inFrame;

		internal static void Register(GameObject go)
		{
			go.isAsset = makingAsset;
			if (!makingAsset) objects.Add(go);
		}

		internal static GameObject[] LiveObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

		/// <summary>The object and its descendants, parents first; without includeInactive only the active ones.</summary>
		internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			var list = new List<GameObject>();
			void Walk(GameObject g)
			{
				if (!includeInactive && !g.activeInHierarchy) return;
				list.Add(g);
				foreach (Transform c in g.transform.children.ToArray()) Walk(c.gameObject);
			}
			Walk(go);
			return list;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			// Unity refuses to add a second component of a type marked DisallowMultipleComponent;
			// no such check is made here, so a duplicate is simply added.
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent asking for invalid type " + type);
			if (type == typeof(RectTransform) && !(go.transform is RectTransform)) MakeRectTransform(go);
			if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
			// Only the first required type is added here, while Unity also adds the second and
			// third types that a RequireComponent names.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			if (c is Behaviour b) Refresh(b);
			return c;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.gameObject = go;
			go.components.Add(c);
			if (c is Behaviour b)
			{
				b.messages = Messages.For(c.GetType());
				behaviours.Add(b);
			}
		}

		/// <summary>Replaces the object's plain Transform by a RectTransform holding the same place in the hierarchy.</summary>
		internal static RectTransform MakeRectTransform(GameObject go)
		{
			Transform old = go.transform;
			var rt = new RectTransform { gameObject = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl, parentTransform = old.parentTransform, children = old.children };
			if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
			foreach (Transform c in rt.children) c.parentTransform = rt;
			go.components[0] = rt;
			old.destroyed = true;
			return rt;
		}

		internal static void Refresh(GameObject go)
		{
			foreach (GameObject g in Subtree(go, true))
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Refresh(b);
		}

		/// <summary>Brings a script in line with its object's state: Awake once active, then OnEnable/OnDisable.</summary>
		internal static void Refresh(Behaviour b)
		{
			if (deferAwake > 0 || b.destroyed || b.gameObject.isAsset) return;
			if (!b.awoken && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Messages.Call(b, b.messages.Awake);
				// As the engine does when an object starts: OnApplicationPause(false) right after Awake.
				Messages.Call(b, b.messages.OnApplicationPause, Messages.notPaused);
			}
			bool active = b.gameObject.activeInHierarchy;
			if (active && b.enabled && !b.isOn && !b.destroyed)
			{
				b.isOn = true;
				if (!b.started && !b.startQueued) { b.startQueued = true; startQueue.Add(b); }
				Messages.Call(b, b.messages.OnEnable);
			}
			else if ((!active || !b.enabled) && b.isOn)
			{
				b.isOn = false;
				Messages.Call(b, b.messages.OnDisable);
			}
			// Deactivating the object stops its scripts' coroutines (disabling a script does not).
			if (!active && b is MonoBehaviour mb) Scheduler.Forget(mb, false);
		}

		internal static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				Behaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (Behaviour b in batch)
				{
					b.startQueued = false;
					if (b.destroyed || !b.isOn || b.started) continue;
					b.started = true;
					if (Messages.Call(b, b.messages.Start) is System.Collections.IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
				}
			}
		}

		internal static void CallAll(Func<Messages, MethodInfo> message)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (b.isOn && b.started && !b.destroyed) Messages.Call(b, message(b.messages));
		}

		internal static void Destroy(Object o, float t)
		{
			if (!Object.Alive(o)) return;
			if (t > 0f) delayed.Add(new KeyValuePair<Object, float>(o, Time.scaledTime + t));
			else if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void ProcessDestroys()
		{
			foreach (var d in delayed.ToArray())
				if (d.Value <= Time.scaledTime) { delayed.Remove(d); Destroy(d.Key, 0f); }
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		/// <summary>Destroys at once: OnDisable, then OnDestroy for every script that had its Awake.</summary>
		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			List<GameObject> all = o is GameObject go ? Subtree(go, true) : new List<GameObject>();
			Component[] parts = o is Component single ? new[] { single } : all.SelectMany(g => g.components).ToArray();
			foreach (Behaviour b in parts.OfType<Behaviour>())
				if (b.isOn) { b.isOn = false; Messages.Call(b, b.messages.OnDisable); }
			foreach (Behaviour b in parts.OfType<Behaviour>())
				if (b.awoken) Messages.Call(b, b.messages.OnDestroy);
			foreach (Component c in parts)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) Scheduler.Forget(mb, true);
				if (o is Component) c.gameObject.components.Remove(c);
			}
			foreach (GameObject g in all) g.destroyed = true;
			if (o is GameObject root) root.transform.parentTransform?.children.Remove(root.transform);
			o.destroyed = true;
		}

		// ---- scenes ----
		internal static readonly Dictionary<int, KeyValuePair<string, SceneObject[]>> scenes = new Dictionary<int, KeyValuePair<string, SceneObject[]>>();
		internal static Scene activeScene = new Scene(-1);
		static readonly List<KeyValuePair<int, AsyncOperation>> pendingLoads = new List<KeyValuePair<int, AsyncOperation>>();

		/// <summary>Asks for a scene: it loads at the end of the frame (at once when asked between frames).</summary>
		internal static AsyncOperation RequestLoad(int index, bool async)
		{
			if (!scenes.ContainsKey(index))
			{
				Debug.LogError("Scene '" + index + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = async ? new AsyncOperation() : null;
			if (!inFrame && !async) LoadNow(index);
			else pendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		internal static void ProcessLoads()
		{
			foreach (var p in pendingLoads.ToArray())
			{
				AsyncOperation op = p.Value;
				if (op != null && !op.allowSceneActivation) { op.progress = 0.9f; continue; }
				pendingLoads.Remove(p);
				LoadNow(p.Key);
				op?.Complete();
			}
		}

		/// <summary>
		/// Destroys what is not DontDestroyOnLoad, creates the scene's objects and scripts, fills their
		/// Inspector references, then runs Awake and OnEnable; Start comes before their first Update.
		/// </summary>
		internal static void LoadNow(int index)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.persistent) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			KeyValuePair<string, SceneObject[]> scene = scenes[index];
			activeScene = new Scene(index);
			int first = objects.Count;
			deferAwake++;
			try
			{
				foreach (SceneObject so in scene.Value) new GameObject(so.objectName, so.components).tag = so.tag;
				for (int i = first; i < objects.Count; i++)
					foreach (Component c in objects[i].components.ToArray()) EngineHost.FillInspector(c);
				EngineHost.SceneFilled?.Invoke(index);
			}
			finally { deferAwake--; }
			foreach (GameObject g in objects.Skip(first).ToArray())
				foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Refresh(b);
		}

		internal static void Clear()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); startQueue.Clear(); destroyQueue.Clear(); delayed.Clear(); pendingLoads.Clear();
			activeScene = new Scene(-1);
			deferAwake = 0; inFrame = false;
		}
	}
}
