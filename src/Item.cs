using System;

/// <summary>
/// A shop item. type: 1 frame, 2 charm, 3 card front, 4 card back, 5 emoticon pack, 6 background.
/// </summary>
[Serializable]
public class Item
{
    public string itemId;
    public int type;
    public int levelUnlock;
    public long price;
}
