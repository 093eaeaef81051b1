using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5 and 8 online: a game against another player through the backend and its realtime session.</summary>
public class OnlineGameTests : GameTest
{
	/// <summary>The packets the player's session sent: op code and fields.</summary>
	readonly List<KeyValuePair<int, RTData>> sent = new List<KeyValuePair<int, RTData>>();
	readonly List<string> requests = new List<string>();
	UltimateController uc;
	InGameController table;

	static string Card(int suit, int rank) => "{\"cardId\":" + ((suit - 1) * 13 + rank) + ",\"suit\":" + suit + ",\"rank\":" + rank + "}";
	static GSData Script(string action, string content = "{}") =>
		GSServerStandIn.Data("{\"@class\":\".ScriptMessage\",\"data\":{\"action\":\"" + action + "\",\"content\":" + content + "}}");
	const string Lobby = "{\"lobbyInfo\":{\"matchId\":\"m1\",\"host\":\"rt\",\"port\":7000,\"matchData\":{\"score\":100},\"participants\":["
		+ "{\"playerId\":\"bob\",\"peerId\":2,\"accessToken\":\"t2\",\"participantData\":{\"bet\":100}},"
		+ "{\"playerId\":\"me\",\"peerId\":1,\"accessToken\":\"t1\",\"participantData\":{\"bet\":100}}]}}";
	const string Me = "{\"playerId\":\"me\",\"displayName\":\"Me\",\"gold\":900,\"level\":5}";
	const string Bob = "{\"playerId\":\"bob\",\"peerId\":2,\"displayName\":\"Bob\",\"gold\":700,\"level\":9,\"wins\":3,\"loses\":1}";
	// sinek Ace to 7 (a run), kupa 2, karo 5 and karo 6: 13 deadwood
	static readonly string[] HandCards = Enumerable.Range(1, 7).Select(r => Card(1, r)).Concat(new[] { Card(3, 2), Card(2, 5), Card(2, 6) }).ToArray();
	static readonly string Hand = "[" + string.Join(",", HandCards) + "]";
	static string HandWith(params string[] cards) => "[" + string.Join(",", HandCards.Concat(cards)) + "]";
	static string HandWithout(string card, params string[] more) => "[" + string.Join(",", HandCards.Concat(more).Where(c => c != card)) + "]";

	int[] SentCodes => sent.Select(p => p.Key).ToArray();
	static void Seconds(float s) { EngineHost.Run((int)(s / EngineHost.FrameStep)); }

	/// <summary>
	/// The table of an online player looking for a game (the search of the end screen), the backend's match found,
	/// the realtime session, the game start (101) and the deal (116), as the backend sends them.
	/// </summary>
	void MatchAtTheTable(int firstTurn = 1, string faceUp = null)
	{
		SessionAtTheTable();
		GSServerStandIn.PushPacket(115, RTData.Get());
		GSServerStandIn.PushPacket(101, RTData.Get().SetInt(1, firstTurn).SetString(2, Hand).SetString(3, faceUp ?? Card(4, 13)).SetString(4, Bob)
			.SetInt(5, 15000).SetString(6, "{\"jackpot\":20}").SetInt(7, 1).SetInt(8, 3000));
		GSServerStandIn.PushPacket(116, RTData.Get());
		Seconds(5);
		atStart = sent.ToList();
		sent.Clear();
	}

	/// <summary>Up to START_RT_SESSION; connect says whether the realtime server lets the player in.</summary>
	void SessionAtTheTable(bool connect = true)
	{
		GSServerStandIn.Handler = (type, req) =>
		{
			string key = type == "LogEventRequest" ? req.GetString("eventKey") : type;
			requests.Add(key);
			return GSServerStandIn.Data(key == "GET_PLAYER_INFO" ? "{\"scriptData\":{\"profile\":" + Me + ",\"settings\":{},\"statistics\":{},\"inventory\":{},\"status\":{},\"inbox\":{}}}" : "{\"scriptData\":{}}");
		};
		GSServerStandIn.RealtimeConnect = session => connect && session.GetString("accessToken") == "t1" ? new[] { 1, 2 } : null;
		GSServerStandIn.RealtimeReceive = (op, data, to) => sent.Add(new KeyValuePair<int, RTData>(op, data));
		uc = TableFixture.StartManagers();
		uc.playerProfileClass.playerId = "me";
		uc.userId = "me";
		uc.playerProfileClass.gold = 1000;
		uc.playerProfileClass.level = 5;
		uc.bet = 100;
		uc.gameEndScore = 100;
		table = TableFixture.LoadTable();
		if (table.deckBase.GetComponent<Animator>() == null) table.deckBase.AddComponent<Animator>();   // the deck's prefab
		EngineHost.Step();
		table.FindPlayersAgain();
		Seconds(1.5f);
		GSServerStandIn.PushMessage(Script("MATCH_FOUND", Lobby));
		EngineHost.Run(2);
		GSServerStandIn.PushMessage(Script("START_RT_SESSION"));
		EngineHost.Run(3);
	}

	List<KeyValuePair<int, RTData>> atStart;

	RTData Sent(int op) => sent.Last(p => p.Key == op).Value;
	static List<CardInfo> Cards(string json) => FSerializer.FromJson<List<CardInfo>>(json);
	static string Ids(IEnumerable<CardInfo> cards) => string.Join(" ", cards.Select(c => c.suit + "/" + c.rank));
	GameObject InHand(int suit, int rank) => uc.myCards.Single(c => c.GetComponent<Cards>().cardId == (suit - 1) * 13 + rank);

	[Fact]
	public void AMatchFoundAndItsSessionBringTheTableUpWithBothPlayersAndTheDeal()
	{
		MatchAtTheTable();
		Assert.Contains("MatchmakingRequest", requests);
		RealTimePlayerInfo profile = FSerializer.FromJson<RealTimePlayerInfo>(atStart.First(p => p.Key == 201).Value.GetString(1));   // the session's first word
		Assert.Equal(new object[] { "Me", 900L, 100L }, new object[] { profile.displayName, profile.gold, profile.bet });
		Assert.Equal(new[] { 201, 213 }, atStart.Select(p => p.Key));   // 213: ready after the game start
		Assert.Equal("Me", table.PlayerNameText.GetComponent<Text>().text);
		Assert.Equal("Bob", table.EnemyNameText.GetComponent<Text>().text);
		Assert.Equal("900", table.PlayerGoldText.GetComponent<Text>().text);
		Assert.Equal("700", table.EnemyGoldText.GetComponent<Text>().text);
		Assert.Equal("5", table.PlayerLevelText.text);
		Assert.Equal("9", table.EnemyLevelText.text);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 28, 18, 19 }, uc.myCards.Select(c => c.GetComponent<Cards>().cardId).ToArray());
		Assert.Equal("maça 13", TableFixture.Name(uc.discards.Single()));
		Assert.Equal(0, uc.gameState);
		Assert.DoesNotContain("SINGLE_PLAYER_REQUEST_2", requests);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void TheOpponentsDrawAndDiscardMoveTheOpponentsCards()
	{
		MatchAtTheTable(firstTurn: 2);
		Assert.Equal(4, uc.gameState);
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 2).SetInt(2, 2).SetInt(3, 1));   // from the deck
		EngineHost.Run(3);
		Assert.Equal("30", table.cardLeftText.GetComponent<TextMesh>().text);
		GSServerStandIn.PushPacket(104, RTData.Get().SetInt(1, 1).SetInt(2, 2).SetString(3, Card(2, 7)));
		Seconds(2);
		Assert.Equal(new[] { "maça 13", "karo 7" }, uc.discards.Select(TableFixture.Name));
		Assert.Equal(4.65f, uc.discards[1].transform.localPosition.x, 2);   // on the pile
		Assert.Equal(1.31f, uc.discards[1].transform.localPosition.y, 2);
		Assert.Equal(2, uc.gameState);   // the player's draw
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void ThePlayersPassDrawAndDiscardAreSentAndTheServersAnswersMoveTheHand()
	{
		MatchAtTheTable();
		table.PassButtonPressed();
		Assert.Equal(new[] { 202 }, SentCodes);
		GSServerStandIn.PushPacket(102, RTData.Get().SetInt(1, 2).SetInt(2, 0));   // the opponent passed too: the player draws
		EngineHost.Run(3);
		Assert.Equal(2, uc.gameState);

		table.PileNewCard.DrawFromDeck();
		Assert.Equal(1, Sent(203).GetInt(1));   // 1: the deck
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 1).SetInt(2, 1).SetInt(3, 1).SetString(4, Card(3, 1))
			.SetString(5, HandWith(Card(3, 1))).SetString(6, Card(4, 13)));
		Seconds(2);
		Assert.Equal(11, uc.myCards.Count);
		Assert.Equal(3, uc.gameState);

		InHand(2, 6).GetComponent<Cards>().Discard();
		Assert.Equal(1, Sent(204).GetInt(1));
		Assert.Equal("2/6", Ids(new[] { FSerializer.FromJson<CardInfo>(Sent(204).GetString(2)) }));
		GSServerStandIn.PushPacket(104, RTData.Get().SetInt(1, 2).SetInt(2, 1).SetString(3, Card(2, 6))
			.SetString(4, HandWithout(Card(2, 6), Card(3, 1))).SetString(5, Card(2, 6)));
		Seconds(2);
		Assert.Equal(Ids(Cards(HandWithout(Card(2, 6), Card(3, 1)))), Ids(Cards(Sent(209).GetString(1))));
		Assert.Equal(4, uc.gameState);
		Assert.Equal("karo 6", TableFixture.Name(uc.discards.Last()));
		Assert.False(Logged("Exception"));
	}

	[Theory]
	[InlineData(false, 3, 1, 2, 6)]   // kupa Ace from the pile: 8 deadwood after karo 6 goes, a knock
	[InlineData(true, 2, 7, 3, 2)]    // karo 7: karo 5 6 7 is a run, kupa 2 goes, gin
	public void KnockAndGinSendTheHandAndTheCardThrownOut(bool gin, int suit, int rank, int outSuit, int outRank)
	{
		MatchAtTheTable(faceUp: Card(suit, rank));
		UnityEngine.Object.FindObjectsOfType<Cards>().Single(c => uc.discards.Contains(c.gameObject)).TakeFromPile();
		Assert.Equal(2, Sent(203).GetInt(1));   // 2: the pile
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 1).SetInt(2, 1).SetInt(3, 2).SetString(4, Card(suit, rank))
			.SetString(5, HandWith(Card(suit, rank))).SetString(6, "{\"suit\":-1}"));
		Seconds(2);
		Assert.Empty(uc.discards);
		Assert.Equal(11, uc.myCards.Count);

		if (gin) table.GinButtonPressed(); else table.KnockButtonPressed();
		Assert.Equal(Ids(Cards(HandWithout(Card(outSuit, outRank), Card(suit, rank)))), Ids(Cards(Sent(205).GetString(1))));
		Assert.Equal(outSuit + "/" + outRank, Ids(new[] { FSerializer.FromJson<CardInfo>(Sent(205).GetString(2)) }));
		Assert.False(Logged("Exception"));
	}

	/// <summary>An emoji pop-up as its prefab holds it: an Animator, and child 0 with the picture or the line.</summary>
	static void Bubble(GameObject popUp, System.Type content)
	{
		popUp.AddComponent<Animator>();
		new GameObject("content", content).transform.SetParent(popUp.transform);
	}

	[Fact]
	public void EmojisAndLinesAreSentAndTheOpponentsAreShown()
	{
		MatchAtTheTable();
		uc.playerProfileClass.emoticonPackId = "pack_1";
		uc.settingsClass.emoticons = true;
		uc.dialogs = new List<Dialog> { new Dialog { dialogType = 7, dialogList = new List<string> { "Hi!", "Well played" } } };
		Bubble(table.emojiPlayer, typeof(Image));
		Bubble(table.emojiEnemy, typeof(Image));
		Bubble(table.textEmojiPlayer, typeof(Text));
		Bubble(table.textEmojiEnemy, typeof(Text));

		table.EmojiSelect(3);
		table.EmojiTextSelect(1);
		Assert.Equal("pack_1", Sent(208).GetString(1));
		Assert.Equal(3, Sent(208).GetInt(2));
		Assert.Equal(7, Sent(212).GetInt(1));
		Assert.Equal(1, Sent(212).GetInt(2));
		Assert.Equal("Well played", table.textEmojiPlayer.transform.GetChild(0).GetComponent<Text>().text);

		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 2).SetString(2, "pack_2").SetInt(3, 4));
		EngineHost.Run(3);
		Assert.Same(Resources.Load("Profile/Emojis/pack_2/emoji_4", typeof(Sprite)), table.emojiEnemy.transform.GetChild(0).GetComponent<Image>().sprite);
		Assert.Contains("EmojiFade+_pack_2", table.emojiEnemy.GetComponent<Animator>().played);
		Seconds(3);
		Assert.Contains("EmojiFade-_pack_2", table.emojiEnemy.GetComponent<Animator>().played);
		GSServerStandIn.PushPacket(114, RTData.Get().SetInt(1, 2).SetInt(2, 7).SetInt(3, 0));
		EngineHost.Run(3);
		Assert.Equal("Hi!", table.textEmojiEnemy.transform.GetChild(0).GetComponent<Text>().text);

		// the player's own emoji as the server hands it round is not shown on the opponent's side; nor any with emoticons off
		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 1).SetString(2, "pack_1").SetInt(3, 5));
		EngineHost.Run(3);
		uc.settingsClass.emoticons = false;
		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 2).SetString(2, "pack_2").SetInt(3, 6));
		EngineHost.Run(3);
		Assert.Same(Resources.Load("Profile/Emojis/pack_2/emoji_4", typeof(Sprite)), table.emojiEnemy.transform.GetChild(0).GetComponent<Image>().sprite);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void ALostSessionIsMarkedForResumeAndResumeGameBringsTheTableBack()
	{
		MatchAtTheTable();
		Func<string, GSData, GSData> backend = GSServerStandIn.Handler;
		GSServerStandIn.Handler = null;   // the backend is lost
		EngineHost.Run(3);
		Assert.True(uc.LoadGame);
		Assert.False(GSServerStandIn.RealtimeConnected);
		Assert.Equal(1, ActiveScene);

		// back, and logged in again: the menu, where the backend says the game goes on
		GSServerStandIn.Handler = backend;
		EngineHost.LoadScene(2);
		EngineHost.Run(3);
		sent.Clear();
		GSServerStandIn.RealtimeReceive = (op, data, to) =>
		{
			sent.Add(new KeyValuePair<int, RTData>(op, data));
			if (op == 207)   // the state of the game: the player's turn to draw, 25 cards left, a round won by the opponent
				GSServerStandIn.PushPacket(110, RTData.Get().SetInt(1, 1).SetInt(2, 9000).SetString(3, Hand).SetString(4, Card(2, 9)).SetInt(5, 25)
					.SetString(6, Bob.Replace("}", ",\"score\":100,\"bet\":100,\"jackpot\":20}")).SetInt(7, 1).SetInt(8, 0).SetInt(9, 15000)
					.SetString(10, "{\"playerId\":\"me\",\"peerId\":1}").SetString(11, "[{\"winner\":2,\"score\":12,\"endResult\":1}]").SetInt(12, 1));
		};
		GSServerStandIn.PushMessage(Script("RESUME_GAME", Lobby));
		EngineHost.RunUntil(() => ActiveScene == 3, 10);
		table = TableFixture.LoadTable();   // the table as its scene file holds it
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
		Seconds(2);
		Assert.Equal(new[] { 207, 201 }, SentCodes);
		Assert.Equal(Ids(Cards(Hand)), Ids(uc.myCards.Select(c => table.ClientCardToServerCard(c.GetComponent<Cards>()))));
		Assert.Equal("karo 9", TableFixture.Name(uc.discards.Single()));
		Assert.Equal("25", table.cardLeftText.GetComponent<TextMesh>().text);
		Assert.Equal("12", table.scoreEnemy.GetComponent<Text>().text);
		Assert.Equal("Bob", table.EnemyNameText.GetComponent<Text>().text);
		Assert.Equal(2, uc.gameState);

		// the server's view differs (the player had drawn kupa Ace): the table is built again from it
		GSServerStandIn.PushPacket(100, RTData.Get().SetString(1, "DRAW").SetString(2, HandWith(Card(3, 1))).SetString(3, Card(2, 9)).SetInt(4, 1));
		Seconds(2);
		Assert.Equal(Ids(Cards(HandWith(Card(3, 1))).OrderBy(c => c.cardId)), Ids(uc.myCards.Select(c => table.ClientCardToServerCard(c.GetComponent<Cards>())).OrderBy(c => c.cardId)));
		Assert.Equal(3, uc.gameState);
		Assert.False(Logged("Exception"));
	}

	/// <summary>The end-of-hand state: the knocker's and the other's hands before and after the lay-off.</summary>
	static string EndState(int winner, int endResult, string knockerSets, string knockerDeadwood, string otherSets, string otherDeadwood, int autoPlayMs = 12000) =>
		"{\"winner\":" + winner + ",\"endResult\":" + endResult + ",\"autoPlayMillis\":" + autoPlayMs + ",\"errorCode\":0,\"discard\":" + Card(2, 6)
		+ ",\"knocker\":{\"peerId\":" + winner + ",\"handBeforeLayoff\":{\"sets\":" + knockerSets + ",\"deadwoods\":" + knockerDeadwood + "},\"handAfterLayoff\":{\"sets\":" + knockerSets + ",\"deadwoods\":" + knockerDeadwood + "}}"
		+ ",\"other\":{\"peerId\":" + (3 - winner) + ",\"handBeforeLayoff\":{\"sets\":" + otherSets + ",\"deadwoods\":" + otherDeadwood + "},\"handAfterLayoff\":{\"sets\":" + otherSets + ",\"deadwoods\":" + otherDeadwood + "}}}";

	/// <summary>The end screen's objects as the scene holds them: Animators, and the score labels' Text two levels down.</summary>
	void EndScreen()
	{
		foreach (GameObject g in new[] { table.endScreenRounds, table.endScreenCanvas2, table.emojiEnemyEndGame, table.emojiEnemyEndGame2,
			table.emojiPlayerEndGame, table.emojiPlayerEndGame2, table.skipButton, table.enemyDetailedScores, table.playerDetailedScores })
			if (g.GetComponent<Animator>() == null) g.AddComponent<Animator>();
		foreach (GameObject g in new[] { table.enemyDetailedScores, table.playerDetailedScores })
		{
			var box = new GameObject("box", typeof(Image));
			box.transform.SetParent(g.transform);
			new GameObject("score", typeof(Text)).transform.SetParent(box.transform);
		}
		for (int i = 0; i < 4; i++) new GameObject("column" + i, typeof(Text)).transform.SetParent(table.roundBase.transform);   // a round's row
		foreach (Text total in new[] { table.endScreenPlayerScoreText, table.endScreenEnemyScoreText })
		{
			var mark = new GameObject("mark");
			mark.transform.SetParent(total.transform);
			mark.transform.position = new Vector3(3f, total == table.endScreenPlayerScoreText ? -2f : 2f, 0f);
		}
	}

	[Fact]
	public void TheEndOfAHandShowsScoresDeadwoodAndRoundsAndTheNextRoundFollows()
	{
		MatchAtTheTable(firstTurn: 2);
		EndScreen();
		GSServerStandIn.PushPacket(113, RTData.Get().SetInt(1, 2));   // Bob knocks: the server asks for the player's hand
		EngineHost.Run(3);
		Assert.Equal(Ids(Cards(Hand)), Ids(Cards(Sent(211).GetString(1))));

		string bobsSets = "[[" + string.Join(",", Enumerable.Range(9, 4).Select(r => Card(4, r))) + "],[" + string.Join(",", new[] { Card(1, 12), Card(2, 12), Card(3, 12) }) + "]]";
		string bobsDeadwood = "[" + Card(4, 1) + "," + Card(4, 3) + "]";
		string mySets = "[[" + string.Join(",", Enumerable.Range(1, 7).Select(r => Card(1, r))) + "]]";
		string myDeadwood = "[" + Card(3, 2) + "," + Card(2, 5) + "," + Card(2, 6) + "]";
		GSServerStandIn.PushPacket(105, RTData.Get().SetInt(1, 1).SetString(2, EndState(2, 0, bobsSets, bobsDeadwood, mySets, myDeadwood))
			.SetString(3, "[{\"winner\":2,\"score\":9,\"endResult\":0}]").SetString(4, "{\"isCompleted\":false,\"gameWinner\":-1}"));
		Seconds(3);
		Assert.True(table.EndGameScreen.activeSelf);
		Assert.Equal("13", table.playerDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);   // deadwood
		Assert.Equal("4", table.enemyDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
		Assert.Equal(" / 100", table.endScreenPlayerScoreText2.text);
		Seconds(4);
		Assert.Equal("0 ", table.endScreenPlayerScoreText.text);   // the scores
		Assert.Equal("9 ", table.endScreenEnemyScoreText.text);
		Assert.Contains("ROUND", table.nextRoundText.text);
		Assert.Equal("9 / 100", table.RoundEnemyText.text);   // the rounds
		Transform row = table.roundScrollContent.transform.GetChild(0);
		Assert.Equal(new[] { "0", "1", "9" }, new[] { 1, 2, 3 }.Select(i => row.GetChild(i).GetComponent<Text>().text));
		Seconds(6);
		Assert.Empty(uc.myCards);   // the end screen's time is over

		GSServerStandIn.PushPacket(101, RTData.Get().SetInt(1, 1).SetString(2, HandWith().Replace(Card(3, 2), Card(3, 3))).SetString(3, Card(4, 13)).SetString(4, Bob)
			.SetInt(5, 15000).SetString(6, "{\"jackpot\":20}").SetInt(7, 1).SetInt(8, 0));
		GSServerStandIn.PushPacket(116, RTData.Get());   // the next round
		Seconds(2);
		Assert.Equal(10, uc.myCards.Count);
		Assert.Contains(uc.myCards, c => TableFixture.Name(c) == "kupa 3");
		Assert.Equal("9", table.scoreEnemy.GetComponent<Text>().text);
		Assert.False(table.EndGameScreen.activeSelf);
		Assert.False(Logged("Exception"));
	}

	[Fact]
	public void ASessionThatNeverComesUpFallsBackToAGameAgainstTheComputer()
	{
		SessionAtTheTable(connect: false);
		Seconds(7);
		Assert.DoesNotContain("SINGLE_PLAYER_REQUEST_2", requests);
		Seconds(2);   // 8 s after START_RT_SESSION
		Assert.Contains("MATCH_CANCEL", requests);
		Assert.Contains("SINGLE_PLAYER_REQUEST_2", requests);
	}

	[Fact]
	public void AnErrorFromTheServerLeavesTheGameForTheMenu()
	{
		MatchAtTheTable();
		GSServerStandIn.PushPacket(100, RTData.Get().SetString(1, "ERROR"));
		EngineHost.Run(3);
		Assert.Equal(new[] { 206 }, SentCodes);   // leaving
		Assert.False(GSServerStandIn.RealtimeConnected);
		Assert.Equal(2, ActiveScene);
	}

	[Fact]
	public void TheLastHandEndsTheGameWithTheWinnersGoldAndTheWayOut()
	{
		MatchAtTheTable(firstTurn: 2);
		EndScreen();
		string sets = "[[" + string.Join(",", Enumerable.Range(1, 7).Select(r => Card(1, r))) + "]]";
		GSServerStandIn.PushPacket(105, RTData.Get().SetInt(1, 1).SetString(2, EndState(1, 0, sets, "[" + Card(3, 2) + "]", "[]", "[" + Card(4, 1) + "]"))
			.SetString(3, "[{\"winner\":1,\"score\":80,\"endResult\":0},{\"winner\":1,\"score\":40,\"endResult\":1}]")
			.SetString(4, "{\"isCompleted\":true,\"gameWinner\":1,\"winnerGold\":1180,\"loserGold\":600,\"winnerXp\":50,\"loserXp\":10,\"winnerJackpot\":20}"));
		Seconds(1);
		Assert.Equal(1180, uc.playerProfileClass.gold);
		Assert.True(table.LeaveGameButton.activeSelf);
		Assert.Contains("GAME", table.nextRoundText.text);
		Seconds(4);
		Assert.Contains("WinnerPanel", table.endScreenRounds.GetComponent<Animator>().played);
		Assert.Equal("+50", table.winnerExpTitle.text);
		Assert.Equal(0, uc.myEndScore);   // the next game starts from 0
		Assert.False(Logged("Exception"));
	}
}
