using System;
using System.Collections.Generic;

/// <summary>
/// A game against the computer as the backend sets it up and scores it. roomId and score come as
/// text.
/// </summary>
[Serializable]
public class SinglePlayer
{
    public string roomId;
    public string score;
    public long bet;
    public long initialJackpot;
    public int gameCounter;
    public PlayerProfile player;
    public PlayerProfile bot;
    public long autoPlayMillis;
    public List<Rounds> rounds;
    public long jackpot;
    public long jackpotBroken;
    public int xp;
    public int xpForNextLevel;
    public int xpGains;
}
