using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh start of the game: no objects, time at 0, the backend's handler unset,
/// the game's static events and singletons cleared, and a data folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Quiet = true;
		EngineHost.Reset();
		GSServerStandIn.Reset();
		Input.Clear();
		EngineHost.DataPath = dataPath;
		EngineHost.WebHost = "http://127.0.0.1:9"; // the scripts' web requests stay on this machine: nothing answers here
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		foreach (var field in startValues)
			field.Key.SetValue(null, field.Value);
		foreach (Type t in typeof(UltimateController).Assembly.GetTypes().Where(t => !t.IsAbstract && IsSingleton(t)))
		{
			Type s = typeof(MonoSingleton<>).MakeGenericType(t);
			s.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			s.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}
		Scenes.Register();
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
	}

	/// <summary>The game's static fields as a fresh start has them (taken before the first test runs any script).</summary>
	static readonly System.Collections.Generic.Dictionary<FieldInfo, object> startValues = typeof(UltimateController).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsInitOnly && !f.IsLiteral)
		.ToDictionary(f => f, f => f.GetValue(null));

	static bool IsSingleton(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
			if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return true;
		return false;
	}

	/// <summary>Sets the backend's side: answers each request (type name, request data) with a JSON text.</summary>
	protected static void Backend(Func<string, GSData, string> answer)
	{
		GSServerStandIn.Handler = (type, data) => { string a = answer(type, data); return a == null ? null : GSServerStandIn.Data(a); };
	}

	protected static bool Logged(string fragment)
	{
		lock (EngineHost.Logged) return EngineHost.Logged.Any(l => l.Contains(fragment));
	}

	static string localWeb;
	/// <summary>The start's answerer on this machine for the scripts' web requests (the connectivity probe).</summary>
	public static string LocalWeb => localWeb ??= Program.AnswerOnThisMachine();

	protected static int ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

	public void Dispose()
	{
		EngineHost.Reset();
		GSServerStandIn.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}
}
