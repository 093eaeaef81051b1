/*
 * Holds three serializable int counts: inbox, friend requests and transactions.
 */
using System;

[Serializable]
public class IncomingResults
{
    public int inboxCount;
    public int friendRequestCount;
    public int transactionsCount;
}
