/*
 * Holds, as serializable data, one long value named newGold.
 */
using System;

[Serializable]
public class GiftReceive
{
    public long newGold;
}
