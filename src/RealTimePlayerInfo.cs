using System;

/// <summary>
/// The profile each player sends over the realtime session (op 201) and receives for the opponent.
/// </summary>
[Serializable]
public class RealTimePlayerInfo
{
    public string playerId;
    public int peerId;
    public string fbId;
    public string displayName;
    public string imageUrl;
    public string avatarId;
    public string frameId;
    public string charmId;
    public int level;
    public long gold;
    public int gamesPlayed;
    public int wins;
    public int loses;
    public int gins;
    public int jackpots;
    public int currWinStreak;
    public long bet;
    public long score;
    public long jackpot;
}
