using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A game against the computer (no-server game): deal, turns, knock, gin, tie, level up, save and resume.</summary>
public class ComputerGameTests : TableFixture
{
	static string[] Names(List<GameObject> cards) => cards.Select(Name).ToArray();

	// Hand of a run (sinek A-3), a set (fives) and deadwood 9, Q, K, 8; the computer holds two runs.
	static readonly string[] Mine = { "sinek 1", "sinek 2", "sinek 3", "karo 5", "kupa 5", "maça 5", "karo 9", "kupa 12", "maça 13", "sinek 8" };
	static readonly string[] Computer = { "karo 1", "karo 2", "karo 3", "karo 4", "kupa 7", "kupa 8", "kupa 9", "maça 2", "maça 3", "maça 10" };
	// Two runs and a set beside a king: a queen drawn leaves K + Q less the card to throw, 10, a knock.
	static readonly string[] Knocker = { "sinek 1", "sinek 2", "sinek 3", "karo 5", "kupa 5", "maça 5", "sinek 7", "sinek 8", "sinek 9", "maça 13" };
	static readonly string[] Deck = { "sinek 4", "kupa 1", "kupa 2", "kupa 3", "kupa 4", "sinek 6" };

	/// <summary>The request data of the last SINGLE_PLAYER_REQUEST_2 with this action.</summary>
	T Sent<T>(string action) where T : class
	{
		string r = requests.Last(q => q.Contains("\"requestAction\":\"" + action + "\""));
		return FSerializer.FromJson<T>(GSServerStandIn.Data(r.Substring(r.IndexOf('{'))).GetString("requestData"));
	}

	/// <summary>The backend's answer to the end of a hand: the round's winner (the knocker) and score, both hands as laid out.</summary>
	void EndAnswer(string result, int winner, int score)
	{
		string hand = "{'peerId':PEER,'handBeforeLayoff':{'sets':[],'deadwoods':[]},'handAfterLayoff':{'sets':[],'deadwoods':[]}}";
		string rounds = result == "Tie" ? "" : ",'rounds':[{'winner':" + winner + ",'score':" + score + ",'endResult':'" + result + "'}]";
		answers["SINGLE_PLAYER_REQUEST_2"] = "{'scriptData':{'gameCompleted':false,'endState':{'winner':" + winner + ",'endResult':'" + result + "','knocker':"
			+ hand.Replace("PEER", winner == 1 ? "1" : "2") + ",'other':" + hand.Replace("PEER", winner == 1 ? "2" : "1") + "},'singlePlayerInfo':"
			+ SinglePlayer.Replace("'initialJackpot':0", "'initialJackpot':0" + rounds) + "}}";
	}

	/// <summary>Issue 13: a new player's Play now from the menu, the backend's game against its bot, the deal, and play on.</summary>
	[Fact]
	public void PlayNowDealsTheBackendsGameTenEachOneOnThePileAndPlaysOn()
	{
		PlayerBackend();
		PlayNow();

		Assert.Equal(1, Requests("\"requestAction\":\"CreateGame\""));
		Assert.Single(Uc.discards);
		Assert.Equal("OnPile", Uc.discards[0].tag);
		Assert.Equal(21, Uc.cardArrayIndex);
		Assert.Equal(31, Uc.cardLeftNumber);
		Assert.Equal(21, Uc.myCards.Concat(Uc.enemyCard).Concat(Uc.discards).Select(Name).Distinct().Count());
		// whoStarts has the first say on the face-up card: the player (state 0) or the computer (4), whose pass gives the player his (1).
		Assert.Contains(Uc.gameState, Uc.whoStarts == Uc.playerProfileClass.peerId ? new[] { 0 } : new[] { 4, 1 });
		Assert.Equal(1, Requests("\"requestAction\":\"StartGame\""));
		EngineHost.Run(300);
		Assert.Equal(3, ActiveScene);
		Assert.False(ExceptionLogged());
	}

	/// <summary>Issue 14.1: the dealt face-up card, touched when the player has his say on it, goes into the hand.</summary>
	[Fact]
	public void TheFaceUpCardIsTakenByTouch()
	{
		PlayerBackend();
		PlayNow();
		// The computer had the first say and declined the face-up card: the player's pass phase.
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 1, 300));
		GameObject faceUp = Uc.discards.Single();

		Mouse(faceUp.GetComponent<Cards>(), "OnMouseDown");
		Assert.Same(faceUp, Uc.myCards.Last());
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Empty(Uc.discards);
		Assert.Equal(3, Uc.gameState);
		Assert.Equal(31, Uc.cardLeftNumber);
		Settle();
		Assert.Equal("OnHand", faceUp.tag);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void WhenBothPassTheFaceUpCardTheComputerStartsFromTheDeck()
	{
		PlayerBackend();
		InGameController table = PlayNow();
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 1, 300));
		GameObject faceUp = Uc.discards.Single();

		table.PassButtonPressed();
		Assert.Equal(4, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 2, 300));
		Assert.Equal(30, Uc.cardLeftNumber);
		Assert.Equal(10, Uc.enemyCard.Count);
		Assert.Same(faceUp, Uc.discards[0]);
		Assert.Equal(2, Uc.discards.Count);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ADrawFromTheDeckAndADraggedDiscardGiveTheComputerItsTurn()
	{
		InGameController table = ResumedGame(2, Mine, Computer, new[] { "sinek 10" }, Deck);

		Mouse(table.PileNewCard, "OnMouseDown");
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal("sinek 4", Name(Uc.myCards[10]));
		Assert.Equal(3, Uc.gameState);
		Assert.Equal(5, Uc.cardLeftNumber);
		Settle();

		GameObject king = Uc.myCards.First(c => Name(c) == "maça 13");
		DragTo(king, new Vector3(4.65f, 1.31f, 0f));
		Assert.Equal(10, Uc.myCards.Count);
		Assert.Same(king, Uc.discards.Last());
		Assert.Equal(4, Uc.gameState);

		// The computer declines the king (it would raise its deadwood), draws kupa 1 from the deck and discards.
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 2, 300));
		Assert.Equal(10, Uc.enemyCard.Count);
		Assert.Equal(4, Uc.cardLeftNumber);
		Assert.Equal(3, Uc.discards.Count);
		Assert.Same(king, Uc.discards[1]);
		Assert.DoesNotContain("maça 13", Names(Uc.enemyCard));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void WhenThePlayersTimeRunsOutTheGameDrawsAndDiscardsForHimAndTheComputerGoesOn()
	{
		InGameController table = ResumedGame(2, Mine, Computer, new[] { "sinek 10" }, Deck);

		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 10, 2000));
		Assert.Equal(1, table.timeoutCount);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 4, 100));
		Assert.Equal(10, Uc.myCards.Count);
		Assert.Equal(5, Uc.cardLeftNumber);
		Assert.Equal(2, Uc.discards.Count);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 2, 300));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AKnockEndsTheHandWithBothHandsSentAndTheBackendsScoresShown()
	{
		InGameController table = ResumedGame(2, Knocker, Computer, new[] { "sinek 10" }, new[] { "karo 12", "kupa 1" });
		EndAnswer("Knock", 1, 25);

		Mouse(table.PileNewCard, "OnMouseDown");
		// Deadwood K and Q: 20 less the highest card (the discard) leaves 10, which allows a knock.
		Assert.Equal(10, Uc.score);
		Assert.True(table.knockButton.activeSelf);
		Assert.False(table.ginButton.activeSelf);

		table.KnockButtonPressed();
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		var sent = Sent<InGameController.NoServerRequestDataEndGame>("EndGame");
		Assert.Equal(1, sent.knockerPeerId);
		Assert.Equal(11, sent.players[0].handCards.Count);
		Assert.Equal(10, sent.players[1].handCards.Count);
		Assert.Contains(sent.players[0].handCards, c => c.suit == 2 && c.rank == 12);
		Assert.Equal(25, Uc.myEndScore);
		Assert.Equal(0, Uc.oppoEndScore);
		EngineHost.Run(30);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AKnockTheBackendRefusesAsAlreadyCompletedEndsOnTheErrorPopUp()
	{
		InGameController table = ResumedGame(2, Knocker, Computer, new[] { "sinek 10" }, new[] { "karo 12", "kupa 1" });
		answers["SINGLE_PLAYER_REQUEST_2"] = "{'error':{'error':'SinglePlayer gameCompleted 2'}}";

		Mouse(table.PileNewCard, "OnMouseDown");
		table.KnockButtonPressed();
		Assert.True(EngineHost.RunUntil(() => table.GameEndErrorPopUp.activeSelf, 300));
		Assert.Equal(-1, Uc.gameState);
		Assert.True(Uc.packet103.gameCompleted);
		Assert.False(Uc.isGameEnd);
		Assert.Contains("PopUpCome", table.GameEndErrorPopUp.GetComponent<Animator>().played);
	}

	[Fact]
	public void GinWithEveryCardMelded()
	{
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "sinek 4", "karo 5", "kupa 5", "maça 5", "karo 9", "karo 10", "karo 11" };
		InGameController table = ResumedGame(2, mine, Computer, new[] { "maça 12" }, new[] { "kupa 13" });
		EndAnswer("Gin", 1, 45);

		// The player takes the queen from the pile: beside three melds it is the one card to throw.
		Mouse(Uc.discards.Last().GetComponent<Cards>(), "OnMouseDown");
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal(0, Uc.score);
		Assert.True(table.ginButton.activeSelf);

		table.GinButtonPressed();
		Assert.Equal(6, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		Assert.Equal(1, Sent<InGameController.NoServerRequestDataEndGame>("EndGame").knockerPeerId);
		Assert.Equal(45, Uc.myEndScore);
		Assert.Equal(new[] { "Gin" }, table.ginAnim.played);
		table.ginAnim.GetComponent<AnimatorEvent>().GinAnimFinish();   // the gin animation's end, on its object
		Assert.Equal(new[] { "Gin", "GinAnimReverse" }, table.ginAnim.played);
	}

	[Fact]
	public void TheComputerGoesGinOnceItsHandIsMelded()
	{
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "kupa 5", "maça 5", "sinek 5", "karo 9", "maça 12", "maça 13", "sinek 8" };
		string[] computer = { "karo 1", "karo 2", "karo 3", "karo 4", "kupa 7", "kupa 8", "kupa 9", "maça 2", "maça 3", "sinek 13" };
		// The player draws and throws sinek Q, karo K, sinek J, kupa A; the computer draws karo 5, kupa 10, kupa 6, maça A.
		string[] deck = { "sinek 12", "karo 5", "karo 13", "kupa 10", "sinek 11", "kupa 6", "kupa 1", "maça 1", "kupa 2", "maça 4", "sinek 4", "maça 9" };
		InGameController table = ResumedGame(2, mine, computer, new[] { "sinek 10" }, deck);
		EndAnswer("Gin", 2, 20);
		for (int turn = 0; turn < 5 && Uc.gameState == 2; turn++)
		{
			Mouse(table.PileNewCard, "OnMouseDown");
			Settle();
			DragTo(Uc.myCards[10], new Vector3(4.65f, 1.31f, 0f));
			EngineHost.RunUntil(() => Uc.gameState != 4, 300);
		}
		// Its fourth turn (no finish before the third) melds every card but the one it throws: gin.
		Assert.Equal(6, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		var sent = Sent<InGameController.NoServerRequestDataEndGame>("EndGame");
		Assert.Equal(2, sent.knockerPeerId);
		Assert.Equal(11, sent.players[1].handCards.Count);
		Assert.Equal(20, Uc.oppoEndScore);
	}

	[Fact]
	public void WhenTheDeckRunsOutTheHandIsATie()
	{
		var all = Suits.SelectMany(s => Enumerable.Range(1, 13).Select(r => s + " " + r));
		string[] pile = all.Except(Mine).Except(Computer).Where(c => c != "kupa 13").ToArray();
		InGameController table = ResumedGame(2, Mine, Computer, pile, new[] { "kupa 13" });
		EndAnswer("Tie", 0, 0);

		Mouse(table.PileNewCard, "OnMouseDown");
		Assert.Equal(52, Uc.cardArrayIndex);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		Assert.Equal(7, Uc.gameState);
		var sent = Sent<InGameController.NoServerRequestDataTieGame>("TieGame");
		Assert.Equal(2, sent.knockerPeerId);
		Assert.Equal(11, sent.players[0].handCards.Count);
		Assert.Equal(gameEnds.Tie, Uc.packet103.rounds.Last().endResult);
		Assert.Equal(0, Requests("\"requestAction\":\"EndGame\""));
	}

	/// <summary>Issue 25.4: a search for the next game against the computer, cancelled, is cancelled with that game's table and score.</summary>
	[Fact]
	public void ASearchAfterAHandCancelledCancelsWithTheGamesTableAndScore()
	{
		InGameController table = ResumedGame(2, Knocker, Computer, new[] { "sinek 10" }, new[] { "karo 12", "kupa 1" });
		EndAnswer("Knock", 1, 25);
		Mouse(table.PileNewCard, "OnMouseDown");
		table.KnockButtonPressed();
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));

		table.FindPlayersAgain();
		Assert.True(table.findingPlayersPopUp.activeSelf);
		table.FindingPlayersCancelButton();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 120));
		Assert.Contains(requests, r => r.StartsWith("MatchmakingRequest") && r.Contains("\"1_50\""));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void LeavingMidGameSavesItAndTheNextStartResumesIt()
	{
		PlayerBackend();
		PlayNow();
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 1, 300));
		string[] mine = Names(Uc.myCards), computer = Names(Uc.enemyCard);
		string top = Name(Uc.discards.Last());
		int left = Uc.cardLeftNumber;

		Restart();   // to the background (UltimateController.Save), closed and started again on this machine
		Resume();

		Assert.Equal(mine, Names(Uc.myCards));
		Assert.Equal(computer, Names(Uc.enemyCard));
		Assert.Equal(top, Name(Uc.discards.Last()));
		Assert.Equal(1, Uc.gameState);
		Assert.Equal(left, Uc.cardLeftNumber);
		Assert.Equal(10, Uc.bet);
		Assert.False(ExceptionLogged());
	}

	/// <summary>
	/// Issue 14.2: the backend's LEVEL_UP at the table is owed (a notice only) and shown by the menu once the
	/// player leaves the table for it.
	/// </summary>
	[Fact]
	public void ALevelUpAtTheTableIsShownByTheMenuAfterLeaving()
	{
		PlayerBackend();
		InGameController table = PlayNow();
		Push("LEVEL_UP", "{'level':4,'bonus':500,'playerId':'p1'}");
		EngineHost.Run(3);
		Assert.True(Uc.showLevelUp);
		Assert.Equal("Level Up!", table.notifPopUp.transform.GetChild(1).GetComponent<Text>().text);
		Assert.True(table.notifPopUp.activeSelf);
		Assert.Equal(new[] { "Open" }, table.notifPopUp.Played());
		Assert.False(ExceptionLogged());

		table.ExitButton();
		table.ExitConfirmButtonPressed();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 30));
		MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
		Assert.True(EngineHost.RunUntil(() => menu.levelUpPopUp.activeSelf, 30));
		Assert.Equal(4, Uc.levelUpClass.level);
		Assert.Equal("500", menu.levelUpRewardText.GetComponent<Text>().text);
		// The backend is told the game was left (its request goes out after the table's scene is gone).
		Assert.True(EngineHost.RunUntil(() => Requests("\"requestAction\":\"LeaveGame\"") == 1, 60));
		Assert.False(ExceptionLogged());
	}

	/// <summary>
	/// Issue 24.11: a Facebook player's game against the computer, back from the background when the backend refuses
	/// the Facebook login: the game is left on the backend and the login scene opens.
	/// </summary>
	[Fact]
	public void AResumeWhoseFacebookLoginFailsLeavesTheGameOnTheBackend()
	{
		FacebookToMenu().OpenCrateRoom(4);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && Uc.myCards.Count == 10, 300));
		answers["FacebookConnectRequest"] = "{'error':{'accessToken':'NOTAUTHENTICATED'}}";
		Uc.OnApplicationPause(true);
		Uc.OnApplicationPause(false);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 60));
		Assert.True(EngineHost.RunUntil(() => Requests("\"requestAction\":\"LeaveGame\"") == 1, 60));
		Assert.False(ExceptionLogged());
	}
}
