// Stand-in for the Facebook SDK's result interfaces and delegates (SDK not in the repository): every answer
// of the stand-in is a StandInResult holding the raw result text (the handler's answer, or {"error": ...}
// when refused) and reading Error, Cancelled, PostId and, for a picture, a blank Texture from it.
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		/// <summary>raw: the handler's answer; null: refused with refusal as the error.</summary>
		public StandInResult(string raw, string refusal, bool picture)
		{
			RawResult = raw ?? new JObject { ["error"] = refusal }.ToString(Newtonsoft.Json.Formatting.None);
			JObject fields = JToken.Parse(RawResult) as JObject ?? new JObject();
			Error = (string)fields["error"];
			Cancelled = (bool?)fields["cancelled"] ?? false;
			PostId = (string)fields["postId"];
			Token = (string)fields["access_token"];
			if (picture && Error == null && !Cancelled)
				Texture = new Texture2D(1, 1);
		}

		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
		public string RawResult { get; private set; }
		public Texture2D Texture { get; private set; }
		public string PostId { get; private set; }
		internal string Token { get; private set; }
	}
}
