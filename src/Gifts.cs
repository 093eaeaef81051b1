/*
 * Holds, as serializable data, a gift's sender id, sender name and amount.
 */
using System;

[Serializable]
public class Gifts
{
    public string senderId;
    public string senderName;
    public long amount;
}
