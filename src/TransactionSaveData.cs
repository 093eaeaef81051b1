/*
 * Serializable record with a sender id, gold amount, numeric date and read flag; new instances
 * start unread, zero or empty.
 */
using System;

[System.Serializable]
public class TransactionSaveData
{
    public string senderId;

    public long senderGold;

    public long date;

    public bool isRead;


    public TransactionSaveData()
    {
        isRead = false;
        senderGold = 0;
        date = 0;
        senderId = String.Empty;
    }
}
