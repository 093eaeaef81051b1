/*
 * Holds a result string together with a PlayerProfile and an Inventory, all serializable.
 */
using System;

[Serializable]
public class ItemBuyInfo
{
    public string result;
    public PlayerProfile profile;
    public Inventory inventory;
}
