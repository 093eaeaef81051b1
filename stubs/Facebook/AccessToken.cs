// Stand-in for the Facebook SDK's AccessToken (SDK not in the repository): the current token is the one
// that the last granted login gave (see FacebookStandIn); none until then, and none after FB.LogOut or
// FacebookStandIn.Reset.
namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
	}
}
