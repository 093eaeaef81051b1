/*
 * Holds one real-time player's display name, id and peer id, along with an online flag that the
 * constructor leaves false.
 */
using UnityEngine;

public class RTPlayerInfo
{
    public string displayName;
    public string id;
    public int peerId;
    public bool isOnline;
	
    public RTPlayerInfo(string displayName,string id, int peerId)
    {
        this.displayName = displayName;
        this.id = id;
        this.peerId = peerId;
    }
	
}
