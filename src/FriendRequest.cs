/*
 * Holds, as serializable data, a request sender's id and display name.
 */
using System;

[Serializable]
public class FriendRequest
{
    public string senderId;
    public string senderName;
}
