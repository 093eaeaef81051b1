// Stand-in for Firebase Cloud Messaging (SDK not in the repository): no push service, so no token
// and no message ever arrives on its own. Stand-in only: a test or run delivers one with
// FirebaseMessaging.DeliverToken / DeliverMessage, which raise the events on the calling thread.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static bool TokenRegistrationOnInitEnabled { get; set; }

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>Stand-in only: raises TokenReceived with the given registration token.</summary>
		public static void DeliverToken(string token)
		{
			if (TokenReceived != null)
				TokenReceived(null, new TokenReceivedEventArgs(token));
		}

		/// <summary>Stand-in only: raises MessageReceived with the given message.</summary>
		public static void DeliverMessage(FirebaseMessage message)
		{
			if (MessageReceived != null)
				MessageReceived(null, new MessageReceivedEventArgs(message));
		}
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; private set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}

		public FirebaseMessage Message { get; private set; }
	}

	/// <summary>A push message; the setters are for whoever delivers one.</summary>
	public sealed class FirebaseMessage
	{
		public string From { get; set; }
		public string RawData { get; set; }
		public Uri Link { get; set; }
		public FirebaseNotification Notification { get; set; }
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
	}

	public sealed class FirebaseNotification
	{
		public string Title { get; set; }
		public string Body { get; set; }
	}
}
