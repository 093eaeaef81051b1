// Stand-in for the GameSparks backend SDK's responses; the SDK is not in the repository. Each reads the JSON
// that the server handler answered (see GSTypedResponse for "error" and "scriptData").
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		internal LogEventResponse(GSData data) : base(data) { }
	}

	/// <summary>Also reads "userId", "displayName" and "newPlayer".</summary>
	public class AuthenticationResponse : GSTypedResponse
	{
		internal AuthenticationResponse(GSData data) : base(data) { }
		public string UserId { get { return Data.GetString("userId"); } }
		public string DisplayName { get { return Data.GetString("displayName"); } }
		public bool? NewPlayer { get { return (bool?)Data.Obj["newPlayer"]; } }
	}

	public class AccountDetailsResponse : GSTypedResponse
	{
		internal AccountDetailsResponse(GSData data) : base(data) { }
	}

	public class MatchmakingResponse : GSTypedResponse
	{
		internal MatchmakingResponse(GSData data) : base(data) { }
	}

	/// <summary>Also reads "registrationId".</summary>
	public class PushRegistrationResponse : GSTypedResponse
	{
		internal PushRegistrationResponse(GSData data) : base(data) { }
		public string RegistrationId { get { return Data.GetString("registrationId"); } }
	}

	public class GetUploadedResponse : GSTypedResponse
	{
		internal GetUploadedResponse(GSData data) : base(data) { }
	}

	/// <summary>The client builds it from "host", "port" and "accessToken" to open a realtime session.</summary>
	public class FindMatchResponse : GSTypedResponse
	{
		public FindMatchResponse(GSData data) : base(data) { }
	}
}
