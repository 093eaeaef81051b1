using System;

/// <summary>
/// Part 4 of the end-of-game packet: the game's overall result (gameWinner -1 while the game
/// goes on) and what winner and loser get.
/// </summary>
[Serializable]
public class EndGame4
{
	public bool isCompleted;
	public int gameWinner;
	public long winnerGold, loserGold;
	public int winnerXp, loserXp;
	public long winnerJackpot, loserJackpot, winnerJackpotBonus;
}
