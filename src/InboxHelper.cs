/*
 * Wraps a single Inbox object in a serializable class with one field.
 */
using System;

[Serializable]
public class InboxHelper
{
    public Inbox inbox;
}
