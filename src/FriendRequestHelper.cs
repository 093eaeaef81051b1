using System;

/// <summary>
/// Content of the FRIEND_REQUEST_INVITE message.
/// </summary>
[Serializable]
public class FriendRequestHelper
{
	public FriendRequest friendRequestData;
}
