/*
 * Holds one serializable leaderboard row: rank, player identity and looks, level, three long gold
 * figures, online flag.
 */
using System;

[Serializable]
public class LeaderboardData
{
    public int rank;
    public string playerId;
    public string displayName;
    public string imageUrl;
    public string frameId;
    public string charmId;
    public int level;
    public long gold;
    public long wealth;
    public long goldEarned;
    public bool online;
}
