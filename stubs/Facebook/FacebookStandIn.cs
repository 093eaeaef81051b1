// Stand-in for the Facebook service's side (the service is not rebuilt): the host API that a run or a test
// uses to play Facebook.
//
//   FacebookStandIn.Handler = (string call, string argument) => string rawResult;
//     call is the FB method asked: "LogInWithReadPermissions" (argument: the permissions joined by ","), "API"
//     (the graph query, e.g. "me/friends" or "me/picture?type=square&height=200&width=200"), "AppRequest" (the
//     message) or "ShareLink" (the content title). The answer is the SDK's raw result text (JSON), which the
//     result holds as RawResult and reads: "error" (a string) -> Error, "cancelled": true -> Cancelled, "postId" ->
//     PostId of a share.
//     A login answer with none of "error" and "cancelled" and with "access_token" signs in:
//     AccessToken.CurrentAccessToken.TokenString is that token and FB.IsLoggedIn is true (a "user_id" stays in
//     RawResult only). A login with an error, a cancel or no token leaves the current token as it was.
//     A graph query of a picture (its path holds "/picture") answered without an error or a cancel has a blank
//     1x1 Texture2D as Texture.
//     The handler is asked whether the player is signed in or not; it may read FB.IsLoggedIn itself.
//   No handler, or a null answer: refused, as with no sign-in service: a login with the error "Sign-in is not
//     available", the other calls with "Not logged in" (RawResult {"error":"..."}).
//   Timing: a login is answered on the frame after the call, as the SDK's sign-in dialog does (a hidden
//     object's Update asks the handler, then calls back); API, AppRequest and ShareLink answer within the call.
//   FB.LogOut() forgets the token. Reset(): forgets the handler, the token and FB.Init (for tests, next to
//     EngineHost.Reset and GSServerStandIn.Reset).
using System;

namespace Facebook.Unity
{
	public static class FacebookStandIn
	{
		public static Func<string, string, string> Handler;

		public static void Reset()
		{
			Handler = null;
			AccessToken.CurrentAccessToken = null;
			FB.IsInitialized = false;
		}

		/// <summary>The handler's answer to the call, or null when there is no handler.</summary>
		internal static string Ask(string call, string argument)
		{
			return Handler == null ? null : Handler(call, argument);
		}
	}
}
