using System;

/// <summary>
/// An emoji sent by a player during the game, as ShowEmoji shows it: who sent it, which pack and
/// which emoji of the pack, and for how many milliseconds it stays up.
/// </summary>
[Serializable]
public class EmoticonManager
{
    public int senderId;
    public string emojiPackId;
    public int emojiIndex;
    public int displayMs;
}
