/*
 * Holds one friend as serializable data: id, name, image, frame, charm, level, online flag.
 */
using System;

[Serializable]
public class Friends
{
    public string playerId;
    public string displayName;
    public string imageUrl;
    public string frameId;
    public string charmId;
    public int level;
    public bool online;
}
