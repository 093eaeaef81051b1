using System;

/// <summary>
/// Start info of the realtime game start packet (1001).
/// </summary>
[Serializable]
public class MyStartInfo
{
	public long jackpot;
}
