using System;

/// <summary>
/// A card as the server sends it. suit: 1 sinek, 2 karo, 3 kupa, 4 maça; -1 means no card.
/// </summary>
[Serializable]
public class CardInfo
{
    public int cardId;
    public int suit;
    public int rank;
}
