/*
 * Holds one serializable room: id, unlock level and price, min and max bet, bet step, jackpot
 * percent and an int score list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Room
{
    public int roomId;
    public int unlockLevel;
    public long unlockPrice;
    public long minBet;
    public long maxBet;
    public int betStep;
    public int jackpotPercent;
    public List<int> scores;
}
