using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, loads scene 0 and runs frames on simulated time, printing what the game logs.
/// Unless GAME_WEB_HOST says otherwise, the scripts' web requests (the connectivity probe) go to a small answerer
/// on this machine. Usage: dotnet run --project example [frames]
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		if (string.IsNullOrEmpty(EngineHost.WebHost))
			EngineHost.WebHost = AnswerOnThisMachine();
		Scenes.Register();
		EngineHost.LoadScene(0);
		EngineHost.Run(frames);
		Console.WriteLine("Scene after " + frames + " frames: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}

	/// <summary>A small answerer on this machine for the scripts' web requests: every request gets "ok".</summary>
	public static string AnswerOnThisMachine()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(host + "/");
		listener.Start();
		byte[] body = Encoding.UTF8.GetBytes("ok");
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return host;
	}
}
