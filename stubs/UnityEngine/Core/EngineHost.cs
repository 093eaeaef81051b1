// Stand-in for the engine's player loop (engine not in the repository): the host side that a start
// program or a test drives. It registers scenes, loads them, runs frames on simulated time and
// fills the Inspector references that no scene file fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>One object of a registered scene: its name and its scripts.</summary>
	public sealed class SceneObject
	{
		public readonly string objectName;
		public readonly Type[] components;
		/// <summary>The object's tag in the scene file.</summary>
		public string tag = "Untagged";
		public SceneObject(string objectName, params Type[] components) { this.objectName = objectName; this.components = components; }
	}

	public static class EngineHost
	{
		/// <summary>Simulated seconds per frame.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>Every Debug line of this run ("Log: ...", "Warning: ...", "Error: ...", "Exception: ...").</summary>
		public static readonly List<string> Logged = new List<string>();
		/// <summary>When true, Debug lines are not printed to the console.</summary>
		public static bool Quiet;
		/// <summary>Application.persistentDataPath; defaults to GAME_DATA_PATH or a folder under the user's home.</summary>
		public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		/// <summary>When set (e.g. http://127.0.0.1:8080), replaces the scheme and host of every web request.</summary>
		public static string WebHost = Environment.GetEnvironmentVariable("GAME_WEB_HOST");
		/// <summary>What Application.internetReachability answers.</summary>
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>What Application.platform answers: the phone platform the game is built for.</summary>
		public static RuntimePlatform Platform = RuntimePlatform.Android;

		public static void RegisterScene(int buildIndex, string name, params SceneObject[] objects)
		{
			Engine.scenes[buildIndex] = new KeyValuePair<string, SceneObject[]>(name, objects);
		}

		public static void LoadScene(int buildIndex) { Engine.RequestLoad(buildIndex, false); }

		/// <summary>
		/// Called when a scene's objects are made and their Inspector fields filled, before their Awake: the host gives
		/// them what the scene file and its prefabs hold beyond blank placeholders (children, components, lists).
		/// </summary>
		public static Action<int> SceneFilled;

		/// <summary>
		/// One frame: Start for new scripts, FixedUpdate, Update, invokes, coroutines, LateUpdate,
		/// end-of-frame coroutines, then destruction and scene loads.
		/// </summary>
		public static void Step()
		{
			Engine.inFrame = true;
			try
			{
				Time.frames++;
				Time.scaledTime += Time.deltaTime;
				Time.realTime += FrameStep;
				Engine.RunStarts();
				Engine.CallAll(m => m.FixedUpdate);
				Scheduler.Resume(Phase.Fixed);
				Engine.RunStarts();
				Engine.CallAll(m => m.Update);
				Scheduler.RunInvokes();
				Scheduler.Resume(Phase.Update);
				Engine.CallAll(m => m.LateUpdate);
				Scheduler.Resume(Phase.EndOfFrame);
				Engine.ProcessDestroys();
				Engine.ProcessLoads();
				Engine.ProcessDestroys();
			}
			finally { Engine.inFrame = false; }
		}

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		/// <summary>Runs frames until cond holds (checked before each frame); false if maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> cond, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (cond()) return true;
				Step();
			}
			return cond();
		}

		/// <summary>For tests: every object goes (DontDestroyOnLoad ones too), coroutines and invokes stop, time is back to 0.</summary>
		public static void Reset()
		{
			Engine.Clear();
			SceneFilled = null;
			Scheduler.Clear();
			Resources.Clear();
			Time.frames = 0; Time.scaledTime = 0f; Time.realTime = 0f; Time.timeScale = 1f;
			Random.rng = new System.Random(0);
		}

		/// <summary>
		/// Fills the game's Inspector fields that are null, as a scene file would have: a reference to
		/// a game script that a scene registers points at it, other references get a placeholder of their own
		/// (a blank object named after the field, with the component the field's type names; a blank
		/// asset), null arrays and lists become empty, null strings "", null [Serializable] classes new.
		/// The placeholders' own scripts are filled the same way before their Awake. The placeholders for the fields
		/// of a script on a placeholder are its children, as a prefab's parts are, so that its copies have their own.
		/// </summary>
		public static void FillInspector(Component c)
		{
			int first = Engine.objects.Count;
			Engine.deferAwake++;
			try
			{
				Fill(c, 0, c.gameObject.placeholder ? c.transform : null);
				for (int i = first; i < Engine.objects.Count; i++)
					foreach (Component p in Engine.objects[i].components.ToArray()) Fill(p, 0, Engine.objects[i].transform);
			}
			finally { Engine.deferAwake--; }
			foreach (GameObject g in Engine.objects.Skip(first).ToArray()) Engine.Refresh(g);
		}

		static void Fill(object target, int depth, Transform parent)
		{
			foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
			{
				if (Cloner.IsEngineType(f.DeclaringType)) continue;
				object v = f.GetValue(target);
				if (v is Object o ? Object.Alive(o) : v != null)
				{
					if (depth < 7 && Cloner.IsPlainSerializable(f.FieldType)) Fill(v, depth + 1, parent);
					continue;
				}
				object blank = Blank(f.FieldType, f.Name, depth, parent);
				if (blank != null) f.SetValue(target, blank);
			}
		}

		static object Blank(Type t, string name, int depth, Transform parent)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t == typeof(GameObject)) return Placeholder(name, parent);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract) return null;
				// A reference to a script that a scene registers points at it (empty until that scene is up);
				// any other reference gets a placeholder of its own.
				if (!Cloner.IsEngineType(t) && Engine.scenes.Values.Any(s => s.Value.Any(o => o.components.Any(t.IsAssignableFrom))))
					return Engine.objects.Where(g => !g.destroyed).SelectMany(g => g.components).FirstOrDefault(t.IsInstanceOfType);
				return Placeholder(name, parent).AddComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t.IsAbstract) return null;
				var asset = (Object)Cloner.New(t);
				asset.name = name;
				return asset;
			}
			if (depth < 7 && Cloner.IsPlainSerializable(t))
			{
				object inst = Cloner.New(t);
				Fill(inst, depth + 1, parent);
				return inst;
			}
			return null;
		}

		/// <summary>
		/// A blank object standing for a scene object or prefab whose content is unknown: asked for a concrete
		/// component it lacks, it gives a blank one (its Inspector fields filled); asked for a child past its children,
		/// it gives blank ones; its copies and those children are placeholders too. A child of an asset is an asset.
		/// </summary>
		public static GameObject Placeholder(string name, Transform parent = null)
		{
			bool asset = Engine.makingAsset;
			Engine.makingAsset = asset || parent != null && parent.gameObject.isAsset;
			GameObject go;
			try { go = new GameObject(name) { placeholder = true }; }
			finally { Engine.makingAsset = asset; }
			Engine.MakeRectTransform(go);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>Adds a blank component to a placeholder, with its Inspector fields filled, then wakes it.</summary>
		internal static Component AddBlank(GameObject go, Type t)
		{
			Component c;
			Engine.deferAwake++;
			try { c = go.AddComponent(t); }
			finally { Engine.deferAwake--; }
			if (!Cloner.IsEngineType(t)) FillInspector(c);
			Engine.Refresh(go);
			return c;
		}
	}
}
