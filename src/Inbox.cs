using System;
using System.Collections.Generic;

/// <summary>
/// The inbox; the scripts only reverse promotions, so their entries keep the JSON as sent.
/// </summary>
[Serializable]
public class Inbox
{
    public List<FriendRequest> friends;
    public List<FriendChallange> matches;
    public List<Gifts> gifts;
    public List<TransactionInfo> transactions;
    public List<object> promotions;
}
