// Stand-in for the GameSparks backend's server side (the backend is not rebuilt): the host API that a run or a
// test uses to play the server.
//
//   GSServerStandIn.Handler = (string requestType, GSData request) => GSData answer;
//     requestType is the request class name ("LogEventRequest", "DeviceAuthenticationRequest", ...); request holds
//     the fields set (LogEventRequest: {"eventKey":"GET_PLAYER_INFO","infoKeys":"profile"}; the others: see each
//     request class). The answer is read by the typed response: "scriptData" -> ScriptData, "error" -> Errors and
//     HasErrors, "userId", "displayName", "newPlayer", "registrationId". An authentication answer without "error"
//     and with "userId" sets GS.Authenticated. A null answer, no handler, or the SDK not started answers
//     {"error":{"error":"timeout"}}.
//   GS.Available = the SDK object (GameSparksUnity) has started && Handler != null. GameSparksUnity.Start raises
//     GS.GameSparksAvailable(GS.Available) on the next frame; after that, setting Handler so that availability
//     changes raises it again with the new value (null handler = backend lost).
//   PushMessage(GSData message): raises the static Listener of the type named by "@class" (".ScriptMessage",
//     ".MatchFoundMessage", ".MatchNotFoundMessage", ".SessionTerminatedMessage", ".UploadCompleteMessage").
//   Realtime: RealtimeConnect(session {"host","port","accessToken"}) -> peer ids, called when the client connects;
//     null or no handler: the session never comes up; otherwise the client gets OnReady(true), then
//     OnPlayerConnect for each peer. RealtimeReceive(opCode, data, targets) gets each packet the connected client
//     sends (at once, inside SendData). PushPacket(opCode, data), PushPlayerConnect(peerId) and
//     PushPlayerDisconnect(peerId) reach every connected session.
//   Timing: every answer, message, availability change and realtime callback is queued and delivered, in order,
//     by a hidden object's Update in the frame after the one it was queued in (the handler itself runs then, just
//     before its callback). What the handler pushes while it answers arrives before that answer, as a server
//     script's message does. Callbacks' exceptions are logged and the rest go on.
//   Reset(): forgets handlers, queue, sessions, listeners, GS.GameSparksAvailable subscribers and the SDK start
//     and authentication (for tests, next to EngineHost.Reset).
//   Data(string json): a GSData from JSON, for answers and messages. Packets: RTData.Get().SetInt(i, v).SetString(j, s).
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.RT;
using UnityEngine;

namespace GameSparks.Core
{
	public static class GSServerStandIn
	{
		static Func<string, GSData, GSData> handler;
		static readonly Queue<KeyValuePair<int, Action>> queue = new Queue<KeyValuePair<int, Action>>();
		static GSStandInRunner runner;
		static List<Action> pushedWhileAnswering;
		internal static bool Initialised;
		internal static readonly List<GameSparksRTUnity> Sessions = new List<GameSparksRTUnity>();

		public static Func<string, GSData, GSData> Handler
		{
			get { return handler; }
			set
			{
				bool was = GS.Available;
				handler = value;
				bool now = GS.Available;
				if (was != now) Enqueue(() => RaiseAvailable(now));
			}
		}

		public static Func<GSData, int[]> RealtimeConnect;
		public static Action<int, RTData, int[]> RealtimeReceive;

		/// <summary>True while a client session is connected.</summary>
		public static bool RealtimeConnected { get { return Sessions.Count > 0; } }

		public static GSData Data(string json)
		{
			return GSData.Parse(json);
		}

		public static void PushMessage(GSData message)
		{
			Enqueue(() => GSMessage.Raise(message));
		}

		public static void PushPacket(int opCode, RTData data)
		{
			Enqueue(() => { foreach (var s in Sessions.ToArray()) if (s.onPacket != null) s.onPacket(new RTPacket(opCode, data)); });
		}

		public static void PushPlayerConnect(int peerId)
		{
			Enqueue(() => { foreach (var s in Sessions.ToArray()) if (s.onPlayerConnect != null) s.onPlayerConnect(peerId); });
		}

		public static void PushPlayerDisconnect(int peerId)
		{
			Enqueue(() => { foreach (var s in Sessions.ToArray()) if (s.onPlayerDisconnect != null) s.onPlayerDisconnect(peerId); });
		}

		public static void Reset()
		{
			handler = null;
			RealtimeConnect = null;
			RealtimeReceive = null;
			queue.Clear();
			Sessions.Clear();
			Initialised = false;
			GS.Authenticated = false;
			GS.GameSparksAvailable = null;
			GSMessage.ClearListeners();
		}

		internal static void Start()
		{
			if (Initialised) return;
			Initialised = true;
			Enqueue(() => RaiseAvailable(GS.Available));
		}

		static void RaiseAvailable(bool available)
		{
			if (GS.GameSparksAvailable != null) GS.GameSparksAvailable(available);
		}

		/// <summary>What the handler pushes while it answers is delivered at once, before the answer's callback.</summary>
		internal static GSData Answer(string requestType, GSData request)
		{
			GSData answer = null;
			if (GS.Available)
			{
				pushedWhileAnswering = new List<Action>();
				try { answer = handler(requestType, request); }
				finally
				{
					List<Action> pushed = pushedWhileAnswering;
					pushedWhileAnswering = null;
					foreach (Action job in pushed) Run(job);
				}
			}
			return answer ?? Data("{\"error\":{\"error\":\"timeout\"}}");
		}

		internal static void RealtimeConnectRequested(GameSparksRTUnity client, GSData session)
		{
			Enqueue(() =>
			{
				int[] peers = RealtimeConnect == null ? null : RealtimeConnect(session);
				if (peers == null || client == null || Sessions.Contains(client)) return;
				Sessions.Add(client);
				if (client.onReady != null) client.onReady(true);
				foreach (int peer in peers)
					if (Sessions.Contains(client) && client.onPlayerConnect != null) client.onPlayerConnect(peer);
			});
		}

		internal static void Enqueue(Action job)
		{
			if (pushedWhileAnswering != null) { pushedWhileAnswering.Add(job); return; }
			if (runner == null)
			{
				var go = new GameObject("GameSparks stand-in");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<GSStandInRunner>();
			}
			queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, job));
		}

		internal static void Pump()
		{
			while (queue.Count > 0 && queue.Peek().Key != Time.frameCount)
				Run(queue.Dequeue().Value);
		}

		static void Run(Action job)
		{
			try { job(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	/// <summary>Delivers, once a frame, the callbacks queued in earlier frames.</summary>
	internal class GSStandInRunner : MonoBehaviour
	{
		void Update()
		{
			GSServerStandIn.Pump();
		}
	}
}
