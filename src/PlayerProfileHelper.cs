/*
 * Wraps a single PlayerProfile in a serializable class with one field.
 */
using System;

[Serializable]
public class PlayerProfileHelper
{
    public PlayerProfile profile;
}
