// Stand-in for FullSerializer's fsData (library not in the repository): one JSON value, held as a
// Newtonsoft.Json token.
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	public sealed class fsData
	{
		internal readonly JToken Token;

		internal fsData(JToken token)
		{
			Token = token;
		}
	}
}
