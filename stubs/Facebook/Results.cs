// Stand-in for the Facebook SDK's result interfaces and delegates (SDK not in the repository):
// every answer of the stand-in is an ErrorResult carrying the error text and {"error": ...} raw.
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

	class ErrorResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		public ErrorResult(string error)
		{
			Error = error;
			RawResult = new JObject { ["error"] = error }.ToString(Newtonsoft.Json.Formatting.None);
		}

		public string Error { get; private set; }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }
		public Texture2D Texture { get { return null; } }
		public string PostId { get { return null; } }
	}
}
