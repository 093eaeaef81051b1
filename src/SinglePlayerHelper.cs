using System;

/// <summary>
/// Content of the SINGLE_PLAYER_FOUND message.
/// </summary>
[Serializable]
public class SinglePlayerHelper
{
	public SinglePlayer singlePlayerInfo;
}
