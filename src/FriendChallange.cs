using System;

/// <summary>
/// A match invite from a friend (LOBBY_INVITE), also kept in the inbox's matches.
/// </summary>
[Serializable]
public class FriendChallange
{
    public string ownerId;
    public PlayerProfile ownerProfile;
    public int roomId;
    public int score;
    public long bet;
    public int expiresInSecond;
}
