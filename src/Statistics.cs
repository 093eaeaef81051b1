/*
 * Holds serializable player stats: counts of games, wins, losses, gins and jackpots, plus win
 * streaks, max jackpot and gold earned.
 */
using System;

[Serializable]
public class Statistics
{
    public int gamesPlayed;
    public int wins;
    public int loses;
    public int gins;
    public int jackpots;
    public long maxJackpot;
    public int currWinStreak;
    public int maxWinStreak;
    public long goldEarned;
}
