using System;

/// <summary>
/// Shape of the ScriptData returned by BONUS_REQUEST.
/// </summary>
[Serializable]
public class BonusResponse
{
	public BonusResult result;
}

/// <summary>
/// An empty error means the bonus was granted; otherwise availableInMs says when the next one is.
/// </summary>
[Serializable]
public class BonusResult
{
	public string error = string.Empty;
	public long bonus;
	public long newGold;
	public int remainingVideo;
	public long availableInMs;
}
