using System;
using System.Collections.Generic;

/// <summary>
/// One player's side of a round's result. The profile exists from the start since the packet
/// handlers fill it in.
/// </summary>
[Serializable]
public class PlayerEndState
{
    public int peerId;
    public PlayerProfile profile = new PlayerProfile();
    public PlayerHand handBeforeLayoff;
    public PlayerHand handAfterLayoff;
    public long jackpot;
    public long jackpotBonus;
    public int xpGains;
}

/// <summary>
/// A hand split into its sets (runs and groups) and its deadwood.
/// </summary>
[Serializable]
public class PlayerHand
{
    public List<List<CardInfo>> sets;
    public List<CardInfo> deadwoods;
}
