// Stand-in for the Facebook SDK's AccessToken (SDK not in the repository): sign-in is never
// granted, so there is no current token.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; }

		public string TokenString { get; }
	}
}
