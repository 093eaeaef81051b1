using System;

/// <summary>
/// Content of the MATCH_FOUND, RESUME_GAME and LOBBY_ACCEPT messages.
/// </summary>
[Serializable]
public class LobbyInfoHelper
{
	public LobbyInfos lobbyInfo;
	public int startsInSecond;
}
