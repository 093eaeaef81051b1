// Stand-in for UnityEngine.WWW and UnityEngine.WWWForm (engine not in the repository): the request
// is made for real with HttpClient and completes within the frame that starts it (isDone at once).
// When EngineHost.WebHost is set, it replaces the URL's scheme and host.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
		public void AddField(string fieldName, string value) { content.Add(new StringContent(value), fieldName); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			var part = new ByteArrayContent(contents);
			part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
			content.Add(part, fieldName, fileName);
		}
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] data = new byte[0];

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			try
			{
				string target = Redirect(url);
				using (HttpResponseMessage response = form == null ? client.GetAsync(target).Result : client.PostAsync(target, form.content).Result)
				{
					data = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception ex)
			{
				Exception inner = ex is AggregateException ? ex.GetBaseException() : ex;
				error = inner is TaskCanceledException ? "Request timeout" : inner.Message;
			}
		}

		/// <summary>The URL with its scheme and host replaced by EngineHost.WebHost, when that is set.</summary>
		internal static string Redirect(string url)
		{
			if (string.IsNullOrEmpty(EngineHost.WebHost) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u) || !u.Scheme.StartsWith("http")) return url;
			return EngineHost.WebHost.TrimEnd('/') + u.PathAndQuery;
		}

		public string error { get; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public override bool keepWaiting { get { return false; } }

		/// <summary>The downloaded image, or null when the download failed or is not an image.</summary>
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				return error == null && tex.LoadImage(data) ? tex : null;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { if (error == null) tex.LoadImage(data); }
	}
}
