// Stand-in for the GameSparks backend SDK's pushed messages; the SDK is not in the repository. The server side
// pushes one with GSServerStandIn.PushMessage; its "@class" picks the type, whose static Listener is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Messages
{
	public class GSMessage
	{
		internal GSMessage(GSData data)
		{
			BaseData = data;
		}

		/// <summary>The whole message.</summary>
		public GSData BaseData { get; private set; }

		public string JSONString { get { return BaseData.JSON; } }

		internal static void Raise(GSData data)
		{
			switch (data.GetString("@class"))
			{
				case ".ScriptMessage": if (ScriptMessage.Listener != null) ScriptMessage.Listener(new ScriptMessage(data)); break;
				case ".MatchFoundMessage": if (MatchFoundMessage.Listener != null) MatchFoundMessage.Listener(new MatchFoundMessage(data)); break;
				case ".MatchNotFoundMessage": if (MatchNotFoundMessage.Listener != null) MatchNotFoundMessage.Listener(new MatchNotFoundMessage(data)); break;
				case ".SessionTerminatedMessage": if (SessionTerminatedMessage.Listener != null) SessionTerminatedMessage.Listener(new SessionTerminatedMessage(data)); break;
				case ".UploadCompleteMessage": if (UploadCompleteMessage.Listener != null) UploadCompleteMessage.Listener(new UploadCompleteMessage(data)); break;
				// Only these five @class values reach a listener here; the GameSparks SDK also
				// maps its many other message classes to their own types, which here only log this
				// warning.
				default: Debug.LogWarning("GameSparks: no message type for " + data.JSON); break;
			}
		}

		internal static void ClearListeners()
		{
			ScriptMessage.Listener = null;
			MatchFoundMessage.Listener = null;
			MatchNotFoundMessage.Listener = null;
			SessionTerminatedMessage.Listener = null;
			UploadCompleteMessage.Listener = null;
		}
	}

	/// <summary>{"@class":".ScriptMessage","data":{...}}</summary>
	public class ScriptMessage : GSMessage
	{
		public static Action<ScriptMessage> Listener;
		internal ScriptMessage(GSData data) : base(data) { }
		public GSData Data { get { return BaseData.GetGSData("data"); } }
	}

	/// <summary>{"@class":".MatchFoundMessage","matchId":"...","host":"...","port":5000,"accessToken":"...",
	/// "participants":[{"id":"playerId","displayName":"...","peerId":1},...]}</summary>
	public class MatchFoundMessage : GSMessage
	{
		public static Action<MatchFoundMessage> Listener;
		internal MatchFoundMessage(GSData data) : base(data) { }
		public string MatchId { get { return BaseData.GetString("matchId"); } }
		public string Host { get { return BaseData.GetString("host"); } }
		public long? Port { get { return (long?)BaseData.Obj["port"]; } }
		public string AccessToken { get { return BaseData.GetString("accessToken"); } }

		public IEnumerable<_Participant> Participants
		{
			get { return BaseData.GetGSDataList("participants").Select(p => new _Participant(p)); }
		}

		public class _Participant
		{
			readonly GSData data;
			internal _Participant(GSData data) { this.data = data; }
			public string PlayerId { get { return data.GetString("id"); } }
			public string DisplayName { get { return data.GetString("displayName"); } }
			public int? PeerId { get { return (int?)data.Obj["peerId"]; } }
		}
	}

	public class MatchNotFoundMessage : GSMessage
	{
		public static Action<MatchNotFoundMessage> Listener;
		internal MatchNotFoundMessage(GSData data) : base(data) { }
	}

	public class SessionTerminatedMessage : GSMessage
	{
		public static Action<SessionTerminatedMessage> Listener;
		internal SessionTerminatedMessage(GSData data) : base(data) { }
	}

	/// <summary>{"@class":".UploadCompleteMessage","uploadId":"..."}</summary>
	public class UploadCompleteMessage : GSMessage
	{
		public static Action<UploadCompleteMessage> Listener;
		internal UploadCompleteMessage(GSData data) : base(data) { }
	}
}
