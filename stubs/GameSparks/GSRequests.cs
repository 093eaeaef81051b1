// Stand-in for the GameSparks backend SDK's requests; the SDK is not in the repository. Send hands the request's
// JSON to the server handler (GSServerStandIn.Handler) on the next frame and calls back with its answer.
using System;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api
{
	/// <summary>A request: its fields as a JSON object and the response type its answer is read as.</summary>
	public abstract class GSTypedRequest<TResponse> where TResponse : GSTypedResponse
	{
		readonly GSData data = new GSData(null);
		readonly Func<GSData, TResponse> makeResponse;

		protected GSTypedRequest(Func<GSData, TResponse> makeResponse)
		{
			this.makeResponse = makeResponse;
		}

		internal void Set(string key, JToken value)
		{
			data.Obj[key] = value;
		}

		internal void Set(string key, GSData value)
		{
			data.Obj[key] = value == null ? null : value.Obj.DeepClone();
		}

		/// <summary>
		/// The GameSparks SDK also has a Send that takes separate success and error callbacks; here
		/// this single callback is the only form, and it receives every answer, errors included.
		/// </summary>
		public void Send(Action<TResponse> callback)
		{
			string type = GetType().Name;
			GSData request = data.Copy();
			GSServerStandIn.Enqueue(() =>
			{
				TResponse response = makeResponse(GSServerStandIn.Answer(type, request));
				var auth = response as AuthenticationResponse;
				if (auth != null && !auth.HasErrors && auth.UserId != null)
					GS.Authenticated = true;
				if (callback != null) callback(response);
			});
		}
	}
}

namespace GameSparks.Api.Requests
{
	/// <summary>Fields: "eventKey" and each attribute under its own key.</summary>
	public class LogEventRequest : GSTypedRequest<LogEventResponse>
	{
		public LogEventRequest() : base(d => new LogEventResponse(d)) { }
		public LogEventRequest SetEventKey(string eventKey) { Set("eventKey", eventKey); return this; }
		public LogEventRequest SetEventAttribute(string key, string value) { Set(key, value); return this; }
		public LogEventRequest SetEventAttribute(string key, long value) { Set(key, value); return this; }
	}

	/// <summary>Fields: "scriptData".</summary>
	public class DeviceAuthenticationRequest : GSTypedRequest<AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base(d => new AuthenticationResponse(d)) { }
		public DeviceAuthenticationRequest SetScriptData(GSRequestData scriptData) { Set("scriptData", scriptData); return this; }
	}

	/// <summary>Fields: "accessToken", "doNotLinkToCurrentPlayer", "switchIfPossible", "scriptData".</summary>
	public class FacebookConnectRequest : GSTypedRequest<AuthenticationResponse>
	{
		public FacebookConnectRequest() : base(d => new AuthenticationResponse(d)) { }
		public FacebookConnectRequest SetScriptData(GSRequestData scriptData) { Set("scriptData", scriptData); return this; }
		public FacebookConnectRequest SetAccessToken(string accessToken) { Set("accessToken", accessToken); return this; }
		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value) { Set("doNotLinkToCurrentPlayer", value); return this; }
		public FacebookConnectRequest SetSwitchIfPossible(bool value) { Set("switchIfPossible", value); return this; }
	}

	/// <summary>No fields.</summary>
	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base(d => new AccountDetailsResponse(d)) { }
	}

	/// <summary>Fields: "action", "matchShortCode", "skill", "matchGroup", "matchData", "participantData".</summary>
	public class MatchmakingRequest : GSTypedRequest<MatchmakingResponse>
	{
		public MatchmakingRequest() : base(d => new MatchmakingResponse(d)) { }
		public MatchmakingRequest SetAction(string action) { Set("action", action); return this; }
		public MatchmakingRequest SetMatchShortCode(string shortCode) { Set("matchShortCode", shortCode); return this; }
		public MatchmakingRequest SetSkill(long skill) { Set("skill", skill); return this; }
		public MatchmakingRequest SetMatchGroup(string matchGroup) { Set("matchGroup", matchGroup); return this; }
		public MatchmakingRequest SetMatchData(GSRequestData matchData) { Set("matchData", matchData); return this; }
		public MatchmakingRequest SetParticipantData(GSRequestData participantData) { Set("participantData", participantData); return this; }
	}

	/// <summary>Fields: "pushId", "deviceOS".</summary>
	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base(d => new PushRegistrationResponse(d)) { }
		public PushRegistrationRequest SetPushId(string pushId) { Set("pushId", pushId); return this; }
		public PushRegistrationRequest SetDeviceOS(string deviceOS) { Set("deviceOS", deviceOS); return this; }
	}

	/// <summary>Fields: "uploadId".</summary>
	public class GetUploadedRequest : GSTypedRequest<GetUploadedResponse>
	{
		public GetUploadedRequest() : base(d => new GetUploadedResponse(d)) { }
		public GetUploadedRequest SetUploadId(string uploadId) { Set("uploadId", uploadId); return this; }
	}
}
