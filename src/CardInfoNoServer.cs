using System;

/// <summary>
/// A card as sent in the requests of a game against the computer; suits as in CardInfo.
/// </summary>
[Serializable]
public class CardInfoNoServer
{
    public int cardId;
    public int suit;
    public int rank;
}
