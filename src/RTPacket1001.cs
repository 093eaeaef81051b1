using System;
using System.Collections.Generic;

/// <summary>
/// The start of a realtime game (op 101): turn, the hand, the discard and the opponent.
/// </summary>
[Serializable]
public class RTPacket1001
{
    public int turn;
    public List<CardInfo> handCards;
    public CardInfo discard;
    public RealTimePlayerInfo otherProfile;
    public MyStartInfo startInfo;
}
