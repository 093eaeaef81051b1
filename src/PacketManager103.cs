using System;
using System.Collections.Generic;

/// <summary>
/// The result of a round. The server names the hands knocker and other; the client sorts them
/// into me and opponent, which exist from the start since the packet handlers fill them in.
/// </summary>
[Serializable]
public class PacketManager103
{
    public int winner;
    public gameEnds endResult;
    public bool gameCompleted;
    public long autoPlayMillis;
    public int errorCode;
    public CardInfo discard;
    public List<Rounds> rounds;
    public PlayerEndState knocker;
    public PlayerEndState other;
    public PlayerEndState me = new PlayerEndState();
    public PlayerEndState opponent = new PlayerEndState();
}
