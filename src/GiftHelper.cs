/*
 * Wraps a single Gifts object in a serializable class with one field.
 */
using System;

[Serializable]
public class GiftHelper
{
    public Gifts gift;
}
