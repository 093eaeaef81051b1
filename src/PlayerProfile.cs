using System;

/// <summary>
/// A player's profile as the backend sends it. The computer opponent of a game without the
/// server comes in the same shape, with its cheatPercent and statistics.
/// </summary>
[Serializable]
public class PlayerProfile
{
    public string playerId;
    public int peerId;
    public string fbid;
    public string displayName;
    public string imageUrl;
    public int level;
    public int xp;
    public int xpForNextLevel;
    public long gold;
    public string avatarId;
    public string frameId;
    public string charmId;
    public string emoticonPackId;
    public string cardFrontId;
    public string cardBackId;
    public string bgId;
    public int cheatPercent;
    public Statistics statistics;
}
