// Stand-in for the engine's object copying (engine not in the repository): Instantiate copies an
// object with its children and components the way the engine's serializer does. The game's scripts
// keep their public and [SerializeField] fields (arrays, lists and [Serializable] classes copied,
// references into the copied hierarchy pointing at the copies); engine components keep all fields
// except [NonSerialized] ones. Copies of placeholders are placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t) { return t.Assembly == engine; }

		/// <summary>A class the serializer stores by value: [Serializable] (or an event), not a collection, not the runtime's own.</summary>
		internal static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(IEnumerable).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsAbstract;
		}

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		/// <summary>The fields the serializer stores: for the game's types public or [SerializeField]; for engine types all.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
					if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		internal static T Instantiate<T>(T original, bool place, Vector3 position, Quaternion rotation) where T : Object
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (source == null)
			{
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			Engine.deferAwake++;
			try
			{
				root = Make(source, null, map, pairs);
				root.name = source.name + "(Clone)";
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
				if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			}
			finally { Engine.deferAwake--; }
			Engine.Refresh(root);
			return (T)map[original];
		}

		static GameObject Make(GameObject s, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var d = new GameObject(s.name) { tag = s.tag };
			d.active = s.activeSelf;
			d.placeholder = s.placeholder;
			if (s.transform is RectTransform) Engine.MakeRectTransform(d);
			map[s] = d;
			foreach (Component c in s.components)
			{
				Component dc = c is Transform ? d.transform : (Component)New(c.GetType());
				if (!(c is Transform)) Engine.Attach(d, dc);
				map[c] = dc;
				pairs.Add(new KeyValuePair<Component, Component>(c, dc));
			}
			if (parent != null) { d.transform.parentTransform = parent; parent.children.Add(d.transform); }
			foreach (Transform child in s.transform.children) Make(child.gameObject, d.transform, map, pairs);
			return d;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object v = CopyValue(f.GetValue(src), IsEngineType(f.DeclaringType), map, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object CopyValue(object v, bool engineField, Dictionary<object, object> map, int depth)
		{
			// A null field of a game [Serializable] class stays null in the copy here, whereas
			// Unity's serializer cannot keep null for such classes and gives the copy a new
			// default instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Delegate) return Skip;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Element(a.GetValue(i), engineField, map, depth), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(Element(e, engineField, map, depth));
				return copy;
			}
			if (IsPlainSerializable(t) && depth < 10)
			{
				// Here one instance held by two fields stays shared in the copy; Unity's
				// serializer stores [Serializable] classes by value, so it gives each field its
				// own separate copy.
				if (map.TryGetValue(v, out object seen)) return seen;
				object copy = New(t);
				map[v] = copy;
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return engineField ? v : Skip;
		}

		static object Element(object e, bool engineField, Dictionary<object, object> map, int depth)
		{
			object c = CopyValue(e, engineField, map, depth + 1);
			return c == Skip ? null : c;
		}
	}
}
