/*
 * Holds, as serializable data, a player id, new and old level, and a long bonus.
 */
using System;

[Serializable]
public class LevelUp
{
    public string playerId;
    public int level;
    public int oldLevel;
    public long bonus;
}
