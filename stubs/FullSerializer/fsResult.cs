// Stand-in for FullSerializer's fsResult (library not in the repository): the outcome of a
// serializer call; a failed one throws when asserted.
using System;

namespace FullSerializer
{
	public struct fsResult
	{
		internal static readonly fsResult Success = new fsResult();

		string _message;
		Exception _cause;

		internal static fsResult Fail(string message, Exception cause)
		{
			return new fsResult { _message = message + ": " + cause.Message, _cause = cause };
		}

		public void AssertSuccessWithoutWarnings()
		{
			if (_message != null)
				throw new Exception(_message, _cause);
		}
	}
}
