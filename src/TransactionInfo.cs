using System;

/// <summary>
/// A gold transfer between players, as the inbox and the GOLD_TRANSFER message hold it.
/// </summary>
[Serializable]
public class TransactionInfo
{
    public string senderId;
    public long senderGold;
    public long receiverGold;
    public long fee;
    public long date;
    public Extra extra;

    [Serializable]
    public class Extra
    {
        public string senderName;
        public string senderImageUrl;
    }
}
