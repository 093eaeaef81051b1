using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads scene 0 and runs frames on simulated time, printing what the game logs.
/// Usage: dotnet run --project example [frames]
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		Scenes.Register();
		EngineHost.LoadScene(0);
		EngineHost.Run(frames);
		Console.WriteLine("Scene after " + frames + " frames: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}
}
