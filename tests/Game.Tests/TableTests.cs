using System.Linq;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using Xunit;

/// <summary>The table's rules: the hand's score, the two sorts of the sort button.</summary>
public class TableTests : TableFixture
{
	static string[] Hand() => Uc.myCards.Select(Name).ToArray();

	static readonly string[] Computer = { "karo 3", "karo 4", "karo 5", "karo 6", "kupa 8", "kupa 9", "kupa 10", "maça 8", "maça 9", "maça 10" };

	/// <summary>
	/// A card dragged to another slot of the hand is laid out there and the hand is scored again: the 7s make a set
	/// rather than completing the kupa run, sinek A-3 is a run, and the deadwood less the card to throw is the score.
	/// </summary>
	[Fact]
	public void ACardDraggedWithinTheHandIsScoredWithRunsSetsAndDeadwood()
	{
		string[] mine = { "kupa 5", "kupa 6", "kupa 7", "karo 7", "maça 7", "sinek 1", "sinek 2", "sinek 3", "maça 13", "karo 12", "sinek 9" };
		ResumedGame(3, mine, Computer, new[] { "sinek 10" }, new[] { "kupa 1", "kupa 2" });

		DragTo(Uc.myCards[10], new Vector3(-4.5f, -3.5f, 0f));

		Assert.Equal("sinek 9", Hand()[1]);
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal(3, Uc.gameState);
		// deadwood kupa 5 + kupa 6 + K + Q + 9 = 40, less the king thrown away
		Assert.Equal(30, Uc.score);
		Assert.Equal(new[] { "kupa 5", "kupa 6", "karo 12", "maça 13", "sinek 9" }.OrderBy(n => n), Uc.deadwoods.Select(Name).OrderBy(n => n));
		Assert.False(ExceptionLogged());
	}

	[Theory]
	[InlineData("sets", new[] { "kupa 5", "kupa 6", "kupa 7", "karo 7", "maça 7", "sinek 1", "sinek 2", "sinek 3", "maça 13", "karo 12" },
		new[] { "kupa 7", "karo 7", "maça 7" })]
	[InlineData("runs", new[] { "kupa 11", "kupa 12", "kupa 13", "karo 11", "maça 11", "sinek 1", "sinek 2", "sinek 3", "karo 2", "maça 4" },
		new[] { "kupa 11", "kupa 12", "kupa 13" })]
	public void TheSortButtonKeepsTheGroupingWithLessDeadwood(string winner, string[] mine, string[] firstMeld)
	{
		InGameController table = ResumedGame(2, mine.Reverse().ToArray(), Computer, new[] { "sinek 10" }, new[] { "kupa 1", "kupa 2" });

		table.SortButtonPressed();

		Assert.Equal(10, Uc.myCards.Count);
		Assert.False(ExceptionLogged());
		Assert.True(firstMeld.OrderBy(n => n).SequenceEqual(Hand().Take(3).OrderBy(n => n)), winner + ": " + string.Join(", ", Hand()));
	}

	/// <summary>
	/// Issue 25.5: a server game resumed from the menu while the player holds eleven cards (his turn, drawn): the
	/// server's state (110) lays every card in the eleven-card slots.
	/// </summary>
	[Fact]
	public void AServerGameResumedWithElevenCardsLaysThemInTheElevenCardSlots()
	{
		PlayerBackend();
		ToMenu();
		string hand = "[" + string.Join(",", Enumerable.Range(1, 11).Select(r => "{'cardId':" + r + ",'suit':1,'rank':" + r + "}")) + "]";
		GSServerStandIn.RealtimeConnect = session => new[] { 1, 2 };
		GSServerStandIn.RealtimeReceive = (op, data, to) =>
		{
			if (op == 207)
				GSServerStandIn.PushPacket(110, RTData.Get().SetInt(1, 1).SetInt(2, 9000).SetString(3, hand).SetString(4, "{'cardId':22,'suit':2,'rank':9}")
					.SetInt(5, 25).SetString(6, "{'playerId':'bob','peerId':2,'displayName':'Bob','score':50,'bet':50,'jackpot':20}").SetInt(7, 1).SetInt(8, 0)
					.SetInt(9, 15000).SetString(10, "{'playerId':'p1','peerId':1}").SetString(11, "[]").SetInt(12, 1));
		};
		Push("RESUME_GAME", "{'lobbyInfo':{'matchId':'m1','host':'rt','port':7000,'matchData':{'score':50},'participants':["
			+ "{'playerId':'bob','peerId':2,'accessToken':'t2','participantData':{'bet':50},'profile':{'playerId':'bob','displayName':'Bob','level':9}},"
			+ "{'playerId':'p1','peerId':1,'accessToken':'t1','participantData':{'bet':50},'profile':{'playerId':'p1','displayName':'Ann Lee','level':3}}]}}");
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && Uc.myCards.Count == 11, 60));

		Assert.Equal(3, Uc.gameState);
		Assert.Equal(Object.FindObjectOfType<CardPositionChecker>().GetLayouts()[2], Uc.myCards.Select(c => c.GetComponent<Cards>().basePos));
		Assert.False(ExceptionLogged());
	}
}
