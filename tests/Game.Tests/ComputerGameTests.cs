using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>A game against the computer (no-server game): deal, turns, knock, gin, tie, save and resume.</summary>
public class ComputerGameTests : GameTest
{
	static UltimateController Uc => UltimateController.Instance;
	static string[] Names(List<GameObject> cards) => cards.Select(TableFixture.Name).ToArray();

	// Hand of a run (sinek A-3), a set (fives) and deadwood 9, Q, K, 8; the computer holds two runs.
	static readonly string[] Mine = { "sinek 1", "sinek 2", "sinek 3", "karo 5", "kupa 5", "maça 5", "karo 9", "kupa 12", "maça 13", "sinek 8" };
	static readonly string[] Computer = { "karo 1", "karo 2", "karo 3", "karo 4", "kupa 7", "kupa 8", "kupa 9", "maça 2", "maça 3", "maça 10" };

	/// <summary>The requests the backend got: request action and request data of SINGLE_PLAYER_REQUEST_2.</summary>
	readonly List<KeyValuePair<string, string>> requests = new List<KeyValuePair<string, string>>();

	System.Func<string, GSData, string> Backend(string endAnswer = null)
	{
		return (type, req) =>
		{
			if (req.GetString("eventKey") != "SINGLE_PLAYER_REQUEST_2") return null;
			string action = req.GetString("requestAction");
			requests.Add(new KeyValuePair<string, string>(action, req.GetString("requestData")));
			return action == "EndGame" || action == "TieGame" ? endAnswer : null;
		};
	}

	InGameController.NoServerRequestDataEndGame EndRequest(string action) =>
		FSerializer.FromJson<InGameController.NoServerRequestDataEndGame>(requests.Last(r => r.Key == action).Value);

	/// <summary>The backend's answer to the end of a hand: the round's winner (the knocker) and score, both hands as laid out.</summary>
	static string EndAnswer(string result, int winner, int score)
	{
		const string hand = @"{""peerId"":PEER,""handBeforeLayoff"":{""sets"":[],""deadwoods"":[]},""handAfterLayoff"":{""sets"":[],""deadwoods"":[]}}";
		string rounds = result == "Tie" ? "" : @",""rounds"":[{""winner"":" + winner + @",""score"":" + score + @",""endResult"":""" + result + @"""}]";
		return @"{""scriptData"":{""gameCompleted"":false,""endState"":{""winner"":" + winner + @",""endResult"":""" + result + @""",""knocker"":"
			+ hand.Replace("PEER", winner == 1 ? "1" : "2") + @",""other"":" + hand.Replace("PEER", winner == 1 ? "2" : "1") + @"},""singlePlayerInfo"":"
			+ TableFixture.SinglePlayerJson().Replace(@"""initialJackpot"":0", @"""initialJackpot"":0" + rounds) + "}}";
	}

	[Fact]
	public void TheBackendsGameIsDealtTenEachOneOnThePileTheRestInTheDeck()
	{
		InGameController table = TableFixture.NewPlayerGame(Backend());

		Assert.Equal("CreateGame", requests[0].Key);
		// whoStarts has the first say on the face-up card: the player (state 0) or the computer (state 4).
		Assert.Equal(Uc.whoStarts == Uc.playerProfileClass.peerId ? 0 : 4, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState != 4, 300));
		Assert.Equal(10, Uc.myCards.Count);
		Assert.Equal(10, Uc.enemyCard.Count);
		Assert.Single(Uc.discards);
		Assert.Equal("OnPile", Uc.discards[0].tag);
		Assert.Equal(21, Uc.cardArrayIndex);
		Assert.Equal(31, Uc.cardLeftNumber);
		Assert.Equal(21, Uc.myCards.Concat(Uc.enemyCard).Concat(Uc.discards).Select(TableFixture.Name).Distinct().Count());
		Assert.Contains(requests, r => r.Key == "StartGame");
		Assert.False(Logged("Exception:"));
	}

	[Fact]
	public void WhenBothPassTheFaceUpCardTheComputerStartsFromTheDeck()
	{
		InGameController table = TableFixture.NewPlayerGame(Backend());
		// The computer had the first say and declined the face-up card: the player's pass phase.
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 1, 300));
		GameObject faceUp = Uc.discards.Single();

		table.PassButtonPressed();
		Assert.Equal(4, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 2, 300));
		Assert.Equal(30, Uc.cardLeftNumber);
		Assert.Equal(10, Uc.enemyCard.Count);
		Assert.Same(faceUp, Uc.discards[0]);
		Assert.Equal(2, Uc.discards.Count);
		Assert.False(Logged("Exception:"));
	}

	/// <summary>Also issue 6's draw and discard against the computer.</summary>
	[Fact]
	public void ADrawFromTheDeckAndADraggedDiscardGiveTheComputerItsTurn()
	{
		string[] deck = { "sinek 4", "kupa 1", "kupa 2", "kupa 3", "kupa 4", "sinek 6" };
		InGameController table = TableFixture.ResumedGame(2, Mine, Computer, new[] { "sinek 10" }, deck, Backend());

		TableFixture.Mouse(table.PileNewCard, "OnMouseDown");
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal("sinek 4", TableFixture.Name(Uc.myCards[10]));
		Assert.Equal(3, Uc.gameState);
		Assert.Equal(5, Uc.cardLeftNumber);
		TableFixture.Settle();

		GameObject king = Uc.myCards.First(c => TableFixture.Name(c) == "maça 13");
		TableFixture.DragTo(king, new Vector3(4.65f, 1.31f, 0f));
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
		Assert.False(Logged("Exception:"));
	}

	[Fact]
	public void WhenThePlayersTimeRunsOutTheGameDrawsAndDiscardsForHimAndTheComputerGoesOn()
	{
		InGameController table = TableFixture.ResumedGame(2, Mine, Computer, new[] { "sinek 10" },
			new[] { "sinek 4", "kupa 1", "kupa 2", "kupa 3", "kupa 4", "sinek 6" }, Backend());

		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 10, 2000));
		Assert.Equal(1, table.timeoutCount);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 4, 100));
		Assert.Equal(10, Uc.myCards.Count);
		Assert.Equal(5, Uc.cardLeftNumber);
		Assert.Equal(2, Uc.discards.Count);
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 2, 300));
		Assert.False(Logged("Exception:"));
	}

	[Fact]
	public void AKnockEndsTheHandWithBothHandsSentAndTheBackendsScoresShown()
	{
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "karo 5", "kupa 5", "maça 5", "kupa 7", "kupa 8", "kupa 9", "maça 13" };
		InGameController table = TableFixture.ResumedGame(2, mine, Computer, new[] { "sinek 10" }, new[] { "karo 12", "kupa 1" },
			Backend(EndAnswer("Knock", 1, 25)));

		TableFixture.Mouse(table.PileNewCard, "OnMouseDown");
		// Deadwood K and Q: 20 less the highest card (the discard) leaves 10, which allows a knock.
		Assert.Equal(10, Uc.score);
		Assert.True(table.knockButton.activeSelf);
		Assert.False(table.ginButton.activeSelf);

		table.KnockButtonPressed();
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		InGameController.NoServerRequestDataEndGame sent = EndRequest("EndGame");
		Assert.Equal(1, sent.knockerPeerId);
		Assert.Equal(11, sent.players[0].handCards.Count);
		Assert.Equal(10, sent.players[1].handCards.Count);
		Assert.Contains(sent.players[0].handCards, c => c.suit == 2 && c.rank == 12);
		Assert.Equal(25, Uc.myEndScore);
		Assert.Equal(0, Uc.oppoEndScore);
		EngineHost.Run(30);
		Assert.False(Logged("Exception:"));
	}

	[Fact]
	public void TheComputerGoesGinOnceItsHandIsMelded()
	{
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "kupa 5", "maça 5", "sinek 5", "karo 9", "maça 12", "maça 13", "sinek 8" };
		string[] computer = { "karo 1", "karo 2", "karo 3", "karo 4", "kupa 7", "kupa 8", "kupa 9", "maça 2", "maça 3", "sinek 13" };
		// The player draws and throws sinek Q, karo K, sinek J, kupa A; the computer draws karo 5, kupa 10, kupa 6, maça A.
		string[] deck = { "sinek 12", "karo 5", "karo 13", "kupa 10", "sinek 11", "kupa 6", "kupa 1", "maça 1", "kupa 2", "maça 4", "sinek 4", "maça 9" };
		InGameController table = TableFixture.ResumedGame(2, mine, computer, new[] { "sinek 10" }, deck, Backend(EndAnswer("Gin", 2, 20)));
		for (int turn = 0; turn < 5 && Uc.gameState == 2; turn++)
		{
			TableFixture.Mouse(table.PileNewCard, "OnMouseDown");
			TableFixture.Settle();
			TableFixture.DragTo(Uc.myCards[10], new Vector3(4.65f, 1.31f, 0f));
			EngineHost.RunUntil(() => Uc.gameState != 4, 300);
		}
		// Its fourth turn (no finish before the third) melds every card but the one it throws: gin.
		Assert.Equal(6, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		Assert.Equal(2, EndRequest("EndGame").knockerPeerId);
		Assert.Equal(11, EndRequest("EndGame").players[1].handCards.Count);
		Assert.Equal(20, Uc.oppoEndScore);
	}

	[Fact]
	public void AKnockTheBackendRefusesAsAlreadyCompletedEndsOnTheErrorPopUp()
	{
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "karo 5", "kupa 5", "maça 5", "kupa 7", "kupa 8", "kupa 9", "maça 13" };
		InGameController table = TableFixture.ResumedGame(2, mine, Computer, new[] { "sinek 10" }, new[] { "karo 12", "kupa 1" },
			Backend(@"{""error"":{""error"":""SinglePlayer gameCompleted 2""}}"));

		TableFixture.Mouse(table.PileNewCard, "OnMouseDown");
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
		string[] mine = { "sinek 1", "sinek 2", "sinek 3", "sinek 4", "karo 5", "kupa 5", "maça 5", "kupa 7", "kupa 8", "kupa 9" };
		InGameController table = TableFixture.ResumedGame(2, mine, Computer, new[] { "maça 12" }, new[] { "kupa 13" },
			Backend(EndAnswer("Gin", 1, 45)));

		// The player takes the queen from the pile: beside three melds it is the one card to throw.
		TableFixture.Mouse(Uc.discards.Last().GetComponent<Cards>(), "OnMouseDown");
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal(0, Uc.score);
		Assert.True(table.ginButton.activeSelf);

		table.GinButtonPressed();
		Assert.Equal(6, Uc.gameState);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		Assert.Equal(1, EndRequest("EndGame").knockerPeerId);
		Assert.Equal(45, Uc.myEndScore);
	}

	[Fact]
	public void WhenTheDeckRunsOutTheHandIsATie()
	{
		var all = new List<string>();
		for (int s = 0; s < 4; s++) for (int r = 1; r <= 13; r++) all.Add(TableFixture.Suits[s] + " " + r);
		string[] pile = all.Except(Mine).Except(Computer).Where(c => c != "kupa 13").ToArray();
		InGameController table = TableFixture.ResumedGame(2, Mine, Computer, pile, new[] { "kupa 13" },
			Backend(EndAnswer("Tie", 0, 0)));

		TableFixture.Mouse(table.PileNewCard, "OnMouseDown");
		Assert.Equal(52, Uc.cardArrayIndex);
		Assert.True(EngineHost.RunUntil(() => Uc.isGameEnd, 300));
		Assert.Equal(7, Uc.gameState);
		InGameController.NoServerRequestDataTieGame sent = FSerializer.FromJson<InGameController.NoServerRequestDataTieGame>(requests.Single(r => r.Key == "TieGame").Value);
		Assert.Equal(2, sent.knockerPeerId);
		Assert.Equal(11, sent.players[0].handCards.Count);
		Assert.Equal(gameEnds.Tie, Uc.packet103.rounds.Last().endResult);
		Assert.DoesNotContain(requests, r => r.Key == "EndGame");
	}

	[Fact]
	public void LeavingMidGameSavesItAndTheNextStartResumesIt()
	{
		InGameController table = TableFixture.NewPlayerGame(Backend());
		Assert.True(EngineHost.RunUntil(() => Uc.gameState == 1 || Uc.gameState == 2, 300));
		string[] mine = Names(Uc.myCards), computer = Names(Uc.enemyCard);
		string top = TableFixture.Name(Uc.discards.Last());
		int state = Uc.gameState, left = Uc.cardLeftNumber;

		Uc.OnApplicationPause(true);
		TableFixture.NextStart();
		TableFixture.ResumeSavedGame();

		Assert.Equal(mine, Names(Uc.myCards));
		Assert.Equal(computer, Names(Uc.enemyCard));
		Assert.Equal(top, TableFixture.Name(Uc.discards.Last()));
		Assert.Equal(state, Uc.gameState);
		Assert.Equal(left, Uc.cardLeftNumber);
		Assert.Equal(10, Uc.bet);
		Assert.Equal(3, ActiveScene);
	}
}
