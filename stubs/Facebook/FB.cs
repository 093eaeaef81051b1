// Stand-in for the Facebook SDK's FB entry point (SDK not in the repository): Init succeeds at once; login,
// the Graph API, app requests and sharing are answered by the handler that a run or a test sets
// (FacebookStandIn, which says how). With no handler, sign-in is never granted: login answers with an error on
// the next frame and IsLoggedIn stays false, and the Graph API, app requests and sharing answer "not logged in".
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; internal set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string asked = permissions == null ? "" : string.Join(",", permissions);
			// As the SDK's sign-in dialog does, the answer comes on a later frame, not within the call.
			var dialog = new UnityEngine.GameObject("Facebook sign-in dialog").AddComponent<SignInDialog>();
			UnityEngine.Object.DontDestroyOnLoad(dialog.gameObject);
			dialog.answer = () =>
			{
				var result = new StandInResult(FacebookStandIn.Ask("LogInWithReadPermissions", asked), "Sign-in is not available", false);
				if (result.Error == null && !result.Cancelled && result.Token != null)
					AccessToken.CurrentAccessToken = new AccessToken(result.Token);
				if (callback != null)
					callback(result);
			};
		}

		sealed class SignInDialog : UnityEngine.MonoBehaviour
		{
			internal Action answer;
			void Update() { Destroy(gameObject); answer(); }
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			Answer(callback, new StandInResult(FacebookStandIn.Ask("API", query), "Not logged in", query != null && query.Contains("/picture")));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Answer(callback, new StandInResult(FacebookStandIn.Ask("AppRequest", message), "Not logged in", false));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
			Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Answer(callback, new StandInResult(FacebookStandIn.Ask("ShareLink", contentTitle), "Not logged in", false));
		}

		static void Answer<T>(FacebookDelegate<T> callback, StandInResult result) where T : IResult
		{
			if (callback != null)
				callback((T)(IResult)result);
		}
	}
}
