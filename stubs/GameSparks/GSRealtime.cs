// Stand-in for the GameSparks backend SDK's realtime session (GameSparksRTUnity, RTData, RTPacket); the SDK is not
// in the repository. Connecting asks GSServerStandIn.RealtimeConnect; sent packets go to
// GSServerStandIn.RealtimeReceive; the server side pushes packets and peer changes through GSServerStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.RT
{
	public static class GameSparksRT
	{
		public enum DeliveryIntent { RELIABLE }
	}

	/// <summary>Numbered fields of a realtime packet.</summary>
	public class RTData : IDisposable
	{
		readonly SortedDictionary<int, object> values = new SortedDictionary<int, object>();

		public static RTData Get()
		{
			return new RTData();
		}

		public RTData SetInt(int index, int value) { values[index] = value; return this; }
		public RTData SetString(int index, string value) { values[index] = value; return this; }

		public int? GetInt(int index)
		{
			long? v = GetLong(index);
			return v.HasValue ? (int?)v.Value : null;
		}

		public long? GetLong(int index)
		{
			object v;
			if (!values.TryGetValue(index, out v)) return null;
			if (v is int) return (int)v;
			if (v is long) return (long)v;
			return null;
		}

		public string GetString(int index)
		{
			object v;
			return values.TryGetValue(index, out v) ? v as string : null;
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return "{" + string.Join(", ", values.Select(kv => kv.Key + ":" + kv.Value)) + "}";
		}
	}

	public class RTPacket
	{
		internal RTPacket(int opCode, RTData data)
		{
			OpCode = opCode;
			Data = data;
		}

		public int OpCode { get; private set; }
		public RTData Data { get; private set; }

		public override string ToString()
		{
			return "OpCode=" + OpCode + " Data=" + Data;
		}
	}

	/// <summary>The client's realtime session. Callbacks arrive on the frame loop (see GSServerStandIn).</summary>
	public class GameSparksRTUnity : MonoBehaviour
	{
		GSData session;
		internal Action<int> onPlayerConnect, onPlayerDisconnect;
		internal Action<bool> onReady;
		internal Action<RTPacket> onPacket;

		public void Configure(FindMatchResponse response, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect,
			Action<bool> onReady, Action<RTPacket> onPacket)
		{
			session = response.Data.Copy();
			this.onPlayerConnect = onPlayerConnect;
			this.onPlayerDisconnect = onPlayerDisconnect;
			this.onReady = onReady;
			this.onPacket = onPacket;
		}

		/// <summary>The session comes up on the next frame if GSServerStandIn.RealtimeConnect accepts it.</summary>
		public void Connect()
		{
			GSServerStandIn.RealtimeConnectRequested(this, session);
		}

		public void Disconnect()
		{
			GSServerStandIn.Sessions.Remove(this);
		}

		/// <summary>Dropped unless the session is connected.</summary>
		public void SendData(int opCode, GameSparksRT.DeliveryIntent intent, RTData data, params int[] targetPlayers)
		{
			if (GSServerStandIn.Sessions.Contains(this) && GSServerStandIn.RealtimeReceive != null)
				GSServerStandIn.RealtimeReceive(opCode, data, targetPlayers);
		}

		void OnDestroy()
		{
			Disconnect();
		}
	}
}
