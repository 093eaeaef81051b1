using System;

/// <summary>
/// A text reaction sent by a player during the game: the dialog set and the line in it, the
/// sender and for how many milliseconds it stays up.
/// </summary>
[Serializable]
public class EmoticonManagerText
{
    public int senderId;
    public int dialogType;
    public int dialogIndex;
    public int displayMs;
}
