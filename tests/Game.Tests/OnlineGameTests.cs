/*
 * Plays online games through GSServerStandIn. FindMatch installs a backend handler that answers
 * the menu's search with MATCH_FOUND and START_RT_SESSION. It also installs a realtime hook that
 * records in sent every packet the player's session sends, and answers op 201 and op 213. Tests
 * then push server packets with PushPacket, advance time with Seconds or EngineHost.Run, and
 * compare the sent op codes and fields and the table's state. A card is JSON whose cardId is (suit
 * - 1) * 13 + rank. For example, Card(3, 2) has id 28.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5 and 8 online: from the menu's find match, a game against another player through the backend and its realtime session.</summary>
public class OnlineGameTests : TableFixture
{
	/// <summary>The packets the player's session sent: op code and fields.</summary>
	readonly List<KeyValuePair<int, RTData>> sent = new List<KeyValuePair<int, RTData>>();
	/// <summary>
	/// Packets sent up to the deal. FindMatch copies them here before clearing sent, so that sent
	/// holds only what a test's own moves cause.
	/// </summary>
	List<KeyValuePair<int, RTData>> atStart;
	InGameController table;

	/// <summary>
	/// Builds the card JSON. For example, Card(2, 5) gives id 18 and Card(2, 6) gives id 19, which
	/// together with 28 are the last three ids of the dealt hand.
	/// </summary>
	static string Card(int suit, int rank) => "{'cardId':" + ((suit - 1) * 13 + rank) + ",'suit':" + suit + ",'rank':" + rank + "}";
	/// <summary>
	/// Bob is peer 2 with token t2 and the player is peer 1 with token t1. Both bet 50, and the
	/// match's target score is 50.
	/// </summary>
	const string Lobby = "{'lobbyInfo':{'matchId':'m1','host':'rt','port':7000,'matchData':{'score':50},'participants':["
		+ "{'playerId':'bob','peerId':2,'accessToken':'t2','participantData':{'bet':50},'profile':{'playerId':'bob','displayName':'Bob','level':9}},"
		+ "{'playerId':'p1','peerId':1,'accessToken':'t1','participantData':{'bet':50},'profile':{'playerId':'p1','displayName':'Ann Lee','level':3}}]}}";
	const string Bob = "{'playerId':'bob','peerId':2,'displayName':'Bob','gold':700,'level':9,'wins':3,'loses':1}";
	// sinek Ace to 7 (a run), kupa 2, karo 5 and karo 6: 13 deadwood
	static readonly string[] HandCards = Enumerable.Range(1, 7).Select(r => Card(1, r)).Concat(new[] { Card(3, 2), Card(2, 5), Card(2, 6) }).ToArray();
	/// <summary>
	/// HandWithout drops a card by string equality, so the card must be built with Card exactly as
	/// it was added.
	/// </summary>
	static string HandWith(params string[] more) => "[" + string.Join(",", HandCards.Concat(more)) + "]";
	static string HandWithout(string card, params string[] more) => "[" + string.Join(",", HandCards.Concat(more).Where(c => c != card)) + "]";

	int[] SentCodes => sent.Select(p => p.Key).ToArray();
	/// <summary>
	/// Takes the last packet sent with that op code. It throws if none was sent.
	/// </summary>
	RTData Sent(int op) => sent.Last(p => p.Key == op).Value;
	static List<CardInfo> Cards(string json) => FSerializer.FromJson<List<CardInfo>>(json);
	static string Ids(IEnumerable<CardInfo> cards) => string.Join(" ", cards.Select(c => c.suit + "/" + c.rank));
	/// <summary>
	/// Finds the hand's card object by its id. Single throws unless exactly one card matches.
	/// </summary>
	GameObject InHand(int suit, int rank) => Uc.myCards.Single(c => c.GetComponent<Cards>().cardId == (suit - 1) * 13 + rank);
	/// <summary>
	/// Converts seconds to frames of EngineHost.FrameStep, and the cast drops any part frame.
	/// </summary>
	static void Seconds(float s) { EngineHost.Run((int)(s / EngineHost.FrameStep)); }
	/// <summary>
	/// Fields 1 to 4 are the first turn's peer, the player's hand, the face-up card and the
	/// opponent's profile. The next round overwrites field 8.
	/// </summary>
	static RTData GameStart(int turn, string hand, string faceUp) => RTData.Get().SetInt(1, turn).SetString(2, hand).SetString(3, faceUp).SetString(4, Bob)
		.SetInt(5, 15000).SetString(6, "{'jackpot':20}").SetInt(7, 1).SetInt(8, 3000);

	/// <summary>
	/// A player who has played before finds a match from the menu (table 1, the Play button): the backend answers the
	/// matchmaking with MATCH_FOUND and START_RT_SESSION, the realtime server answers the player's profile (201) with
	/// 115 and the game start (101), and his ready (213) with the deal (116), which takes him to the table.
	/// </summary>
	void FindMatch(int firstTurn = 1, string faceUp = null, bool connect = true)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// Written before the menu loads, so the menu reads this player info from disk.
		File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", "{'isFirstGame':true,'isPrivacyShowed':true}");
		PlayerBackend();
		var player = GSServerStandIn.Handler;
		GSServerStandIn.Handler = (type, req) =>
		{
			// Only a search without an action gets the match. A cancel goes through unanswered.
			if (type == "MatchmakingRequest" && req.GetString("action") == null) { Push("MATCH_FOUND", Lobby); Push("START_RT_SESSION"); }
			return player(type, req);
		};
		// Accepts only the player's token t1 and connects peers 1 and 2. With connect false it
		// returns null, so the session never comes up.
		GSServerStandIn.RealtimeConnect = session => connect && session.GetString("accessToken") == "t1" ? new[] { 1, 2 } : null;
		GSServerStandIn.RealtimeReceive = (op, data, to) =>
		{
			sent.Add(new KeyValuePair<int, RTData>(op, data));
			// The profile, op 201, is answered by 115 and then by the game start, 101. The ready,
			// op 213, is answered by the deal, 116.
			if (op == 201) { GSServerStandIn.PushPacket(115, RTData.Get()); GSServerStandIn.PushPacket(101, GameStart(firstTurn, HandWith(), faceUp ?? Card(4, 13))); }
			if (op == 213) GSServerStandIn.PushPacket(116, RTData.Get());
		};
		MainMenuController menu = ToMenu();
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		// Without a session there is no table to wait for, and the caller goes on from the pressed
		// button.
		if (!connect) return;
		// The table is ready when scene 3 is active and all 10 dealt cards are in the hand.
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && Uc.myCards.Count == 10, 300));
		Seconds(2);
		table = Object.FindObjectOfType<InGameController>();
		atStart = sent.ToList();
		sent.Clear();
	}

	[Fact]
	public void AMatchFoundFromTheMenuAndItsSessionBringTheTableUpWithBothPlayersAndTheDeal()
	{
		FindMatch();
		// Two requests carry the match group "1_50": the search and its cancel.
		Assert.Equal(2, Requests("\"matchGroup\":\"1_50\""));   // the search, and its cancel once the match is found
		RealTimePlayerInfo profile = FSerializer.FromJson<RealTimePlayerInfo>(atStart.First(p => p.Key == 201).Value.GetString(1));   // the session's first word
		Assert.Equal(new object[] { "Ann Lee", 750L, 50L }, new object[] { profile.displayName, profile.gold, profile.bet });
		Assert.Equal(new[] { 201, 213 }, atStart.Select(p => p.Key));   // 213: ready after the game start
		Assert.Equal("Ann L.", table.PlayerNameText.GetComponent<Text>().text);
		Assert.Equal("750", table.PlayerGoldText.GetComponent<Text>().text);
		Assert.Equal("Bob", table.EnemyNameText.GetComponent<Text>().text);
		Assert.Equal("700", table.EnemyGoldText.GetComponent<Text>().text);
		Assert.Equal("3", table.PlayerLevelText.text);
		Assert.Equal("9", table.EnemyLevelText.text);
		// The sinek Ace to 7 are ids 1 to 7, kupa 2 is 28, and karo 5 and karo 6 are 18 and 19.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 28, 18, 19 }, Uc.myCards.Select(c => c.GetComponent<Cards>().cardId).ToArray());
		Assert.Equal("maça 13", Name(Uc.discards.Single()));
		Assert.Equal("FirstCard", Uc.discards[0].tag);
		Assert.Equal(0, Uc.gameState);
		Assert.Equal(0, Requests("SINGLE_PLAYER_REQUEST_2"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void TheOpponentsDrawAndDiscardMoveTheOpponentsCards()
	{
		FindMatch(firstTurn: 2);
		// The opponent moves first, so the table waits in state 4.
		Assert.Equal(4, Uc.gameState);
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 2).SetInt(2, 2).SetInt(3, 1));   // from the deck
		EngineHost.Run(3);
		Assert.Equal("30", table.cardLeftText.GetComponent<TextMesh>().text);
		// The opponent's discard of karo 7 lands on the pile after maça 13 and hands the draw to
		// the player.
		GSServerStandIn.PushPacket(104, RTData.Get().SetInt(1, 1).SetInt(2, 2).SetString(3, Card(2, 7)));
		Seconds(2);
		Assert.Equal(new[] { "maça 13", "karo 7" }, Uc.discards.Select(Name));
		// The third argument is the precision: the position must match to 2 decimal places.
		Assert.Equal(4.65f, Uc.discards[1].transform.localPosition.x, 2);   // on the pile
		Assert.Equal(1.31f, Uc.discards[1].transform.localPosition.y, 2);
		Assert.Equal(2, Uc.gameState);   // the player's draw
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ThePlayersPassDrawAndDiscardAreSentAndTheServersAnswersMoveTheHand()
	{
		FindMatch();
		table.PassButtonPressed();
		Assert.Equal(new[] { 202 }, SentCodes);
		GSServerStandIn.PushPacket(102, RTData.Get().SetInt(1, 2).SetInt(2, 0));   // the opponent passed too: the player draws
		EngineHost.Run(3);
		Assert.Equal(2, Uc.gameState);

		// Drawing from the deck sends 203 with source 1. The server's 103 brings kupa Ace and the
		// new hand of 11, and the state moves to 3, the discard.
		Mouse(table.PileNewCard, "OnMouseDown");
		Assert.Equal(1, Sent(203).GetInt(1));   // 1: the deck
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 1).SetInt(2, 1).SetInt(3, 1).SetString(4, Card(3, 1))
			.SetString(5, HandWith(Card(3, 1))).SetString(6, Card(4, 13)));
		Seconds(2);
		Assert.Equal(11, Uc.myCards.Count);
		Assert.Equal(3, Uc.gameState);

		// Dropping karo 6 on the pile's position sends 204 with that card. After the server's 104
		// the player sends 209 with the hand that is left.
		DragTo(InHand(2, 6), new Vector3(4.65f, 1.31f, 0f));
		Assert.Equal(1, Sent(204).GetInt(1));
		Assert.Equal("2/6", Ids(new[] { FSerializer.FromJson<CardInfo>(Sent(204).GetString(2)) }));
		GSServerStandIn.PushPacket(104, RTData.Get().SetInt(1, 2).SetInt(2, 1).SetString(3, Card(2, 6))
			.SetString(4, HandWithout(Card(2, 6), Card(3, 1))).SetString(5, Card(2, 6)));
		Seconds(2);
		Assert.Equal(Ids(Cards(HandWithout(Card(2, 6), Card(3, 1)))), Ids(Cards(Sent(209).GetString(1))));
		Assert.Equal(4, Uc.gameState);
		Assert.Equal("karo 6", Name(Uc.discards.Last()));
		Assert.False(ExceptionLogged());
	}

	/// <summary>Also issue 14.1 online: the dealt face-up card ("FirstCard") is taken by touch.</summary>
	[Theory]
	[InlineData(false, 3, 1, 2, 6)]   // kupa Ace from the pile: 8 deadwood after karo 6 goes, a knock
	[InlineData(true, 2, 7, 3, 2)]    // karo 7: karo 5 6 7 is a run, kupa 2 goes, gin
	public void KnockAndGinSendTheHandAndTheCardThrownOut(bool gin, int suit, int rank, int outSuit, int outRank)
	{
		FindMatch(faceUp: Card(suit, rank));
		// Touching the face-up card sends 203 with source 2. The server's answer gives -1 as the
		// pile's suit, which empties the pile.
		Mouse(Uc.discards.Single().GetComponent<Cards>(), "OnMouseDown");
		Assert.Equal(2, Sent(203).GetInt(1));   // 2: the pile
		GSServerStandIn.PushPacket(103, RTData.Get().SetInt(1, 1).SetInt(2, 1).SetInt(3, 2).SetString(4, Card(suit, rank))
			.SetString(5, HandWith(Card(suit, rank))).SetString(6, "{'suit':-1}"));
		Seconds(2);
		Assert.Empty(Uc.discards);
		Assert.Equal(11, Uc.myCards.Count);

		if (gin) table.GinButtonPressed(); else table.KnockButtonPressed();
		// Op 205 carries the hand without the card thrown out in field 1, and that card in field
		// 2. For the knock the hand keeps kupa Ace, kupa 2 and karo 5: 1 + 2 + 5 = 8 deadwood.
		Assert.Equal(Ids(Cards(HandWithout(Card(outSuit, outRank), Card(suit, rank)))), Ids(Cards(Sent(205).GetString(1))));
		Assert.Equal(outSuit + "/" + outRank, Ids(new[] { FSerializer.FromJson<CardInfo>(Sent(205).GetString(2)) }));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void EmojisAndLinesAreSentAndTheOpponentsAreShown()
	{
		// Gives the player an emoji pack and a dialog list of type 7, which the asserts below use.
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'charmId'", "'emoticonPackId':'pack_1','charmId'");
		answers["GET_META_DATA"] = answers["GET_META_DATA"].Replace("'dialogs':[]", "'dialogs':[{'dialogType':7,'dialogList':['Hi!','Well played']}]");
		FindMatch();

		// The emoji sends 208 with the pack and the index 3. The line sends 212 with type 7 and
		// index 1, which is "Well played".
		table.EmojiSelect(3);
		table.EmojiTextSelect(1);
		Assert.Equal("pack_1", Sent(208).GetString(1));
		Assert.Equal(3, Sent(208).GetInt(2));
		Assert.Equal(7, Sent(212).GetInt(1));
		Assert.Equal(1, Sent(212).GetInt(2));
		Assert.Equal("Well played", table.textEmojiPlayer.transform.GetChild(0).GetComponent<Text>().text);
		Assert.True(table.emojiPlayer.activeSelf && table.textEmojiPlayer.activeSelf);
		Assert.Equal(new[] { "EmojiFade+_pack_1" }, table.emojiPlayer.Played());

		Image enemy = table.emojiEnemy.transform.GetChild(0).GetComponent<Image>();
		Sprite four = (Sprite)Resources.Load("Profile/Emojis/pack_2/emoji_4", typeof(Sprite));
		// Bob's emoji 4 from pack_2 must show the sprite loaded from that Resources path and fade
		// out again within 3 s.
		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 2).SetString(2, "pack_2").SetInt(3, 4));
		EngineHost.Run(3);
		Assert.Same(four, enemy.sprite);
		Assert.Contains("EmojiFade+_pack_2", table.emojiEnemy.GetComponent<Animator>().played);
		Seconds(3);
		Assert.Contains("EmojiFade-_pack_2", table.emojiEnemy.GetComponent<Animator>().played);
		// Bob's line of type 7, index 0, shows "Hi!".
		GSServerStandIn.PushPacket(114, RTData.Get().SetInt(1, 2).SetInt(2, 7).SetInt(3, 0));
		EngineHost.Run(3);
		Assert.Equal("Hi!", table.textEmojiEnemy.transform.GetChild(0).GetComponent<Text>().text);

		// the player's own emoji as the server hands it round is not shown on the opponent's side; nor any with emoticons off
		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 1).SetString(2, "pack_1").SetInt(3, 5));
		EngineHost.Run(3);
		table.EmojiOnOff(false);
		GSServerStandIn.PushPacket(111, RTData.Get().SetInt(1, 2).SetString(2, "pack_2").SetInt(3, 6));
		EngineHost.Run(3);
		// The sprite is still emoji 4, which proves that both later packets left the opponent's
		// emoji unchanged.
		Assert.Same(four, enemy.sprite);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ALostSessionIsMarkedForResumeAndResumeGameBringsTheTableBack()
	{
		FindMatch();
		// With no backend handler the session is dropped. The game is marked for a later resume
		// and the login scene, scene 1, comes back.
		GSServerStandIn.Handler = null;   // the backend is lost
		EngineHost.Run(3);
		Assert.True(Uc.LoadGame);
		Assert.False(GSServerStandIn.RealtimeConnected);
		Assert.Equal(1, ActiveScene);

		// back, and logged in again: the menu, where the backend says the game goes on
		PlayerBackend();   // (without a new match)
		Object.FindObjectOfType<FullLoginScript>().DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		EngineHost.Run(3);
		sent.Clear();
		// The resumed session asks for the game's state with 207. The answer, 110, rebuilds the
		// table.
		GSServerStandIn.RealtimeReceive = (op, data, to) =>
		{
			sent.Add(new KeyValuePair<int, RTData>(op, data));
			if (op == 207)   // the state of the game: the player's turn to draw, 25 cards left, a round won by the opponent
				GSServerStandIn.PushPacket(110, RTData.Get().SetInt(1, 1).SetInt(2, 9000).SetString(3, HandWith()).SetString(4, Card(2, 9)).SetInt(5, 25)
					.SetString(6, Bob.Replace("}", ",'score':50,'bet':50,'jackpot':20}")).SetInt(7, 1).SetInt(8, 0).SetInt(9, 15000)
					.SetString(10, "{'playerId':'p1','peerId':1}").SetString(11, "[{'winner':2,'score':12,'endResult':1}]").SetInt(12, 1));
		};
		// Bob's score of 12 comes from the rounds list in field 11.
		Push("RESUME_GAME", Lobby);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3, 10));
		Seconds(2);
		table = Object.FindObjectOfType<InGameController>();
		// The state request, 207, goes first, and the profile, 201, follows.
		Assert.Equal(new[] { 207, 201 }, SentCodes);
		Assert.Equal(Ids(Cards(HandWith())), Ids(Uc.myCards.Select(c => table.ClientCardToServerCard(c.GetComponent<Cards>()))));
		Assert.Equal("karo 9", Name(Uc.discards.Single()));
		Assert.Equal("25", table.cardLeftText.GetComponent<TextMesh>().text);
		Assert.Equal("12", table.scoreEnemy.GetComponent<Text>().text);
		Assert.Equal("Bob", table.EnemyNameText.GetComponent<Text>().text);
		Assert.Equal(2, Uc.gameState);

		// the server's view differs (the player had drawn kupa Ace): the table is built again from it
		GSServerStandIn.PushPacket(100, RTData.Get().SetString(1, "DRAW").SetString(2, HandWith(Card(3, 1))).SetString(3, Card(2, 9)).SetInt(4, 1));
		Seconds(2);
		// Compared in cardId order because the rebuilt hand's order can differ from the server's
		// list.
		Assert.Equal(Ids(Cards(HandWith(Card(3, 1))).OrderBy(c => c.cardId)), Ids(Uc.myCards.Select(c => table.ClientCardToServerCard(c.GetComponent<Cards>())).OrderBy(c => c.cardId)));
		Assert.Equal(3, Uc.gameState);
		Assert.False(ExceptionLogged());
	}

	/// <summary>Issue 25.17: the server's view differs and it names no pile card; the hand is built again and the table is free.</summary>
	[Fact]
	public void ASynchWithNoPileCardRebuildsTheHandAndLetsThePlayerGoOn()
	{
		FindMatch();
		// The pile card is the literal string "null".
		GSServerStandIn.PushPacket(100, RTData.Get().SetString(1, "DRAW").SetString(2, HandWith(Card(3, 1))).SetString(3, "null").SetInt(4, 1));
		Seconds(2);
		Assert.Equal(Ids(Cards(HandWith(Card(3, 1))).OrderBy(c => c.cardId)), Ids(Uc.myCards.Select(c => table.ClientCardToServerCard(c.GetComponent<Cards>())).OrderBy(c => c.cardId)));
		Assert.Empty(Uc.discards);
		Assert.False(Uc.holdingCard);
		Assert.False(table.gameIsSynching.activeSelf);
		Assert.False(ExceptionLogged());
	}

	/// <summary>The end-of-hand state (105): the knocker's and the other's hands, the rounds and the game's result.</summary>
	static RTData HandEnd(int winner, string knockerSets, string knockerDeadwood, string otherSets, string otherDeadwood, string rounds, string game)
	{
		// Uses the same sets and deadwood before and after the layoff, so a layoff changes
		// nothing.
		string Hand(int peer, string sets, string deadwood) => "{'peerId':" + peer + ",'handBeforeLayoff':{'sets':" + sets + ",'deadwoods':" + deadwood
			+ "},'handAfterLayoff':{'sets':" + sets + ",'deadwoods':" + deadwood + "}}";
		// The other hand's peer is 3 - winner, so winner 2 gives peer 1 and winner 1 gives peer 2.
		return RTData.Get().SetInt(1, 1).SetString(2, "{'winner':" + winner + ",'endResult':0,'autoPlayMillis':12000,'errorCode':0,'discard':" + Card(2, 6)
			+ ",'knocker':" + Hand(winner, knockerSets, knockerDeadwood) + ",'other':" + Hand(3 - winner, otherSets, otherDeadwood) + "}").SetString(3, rounds).SetString(4, game);
	}

	/// <summary>
	/// The player's sinek Ace to 7 as one set.
	/// </summary>
	static readonly string MySets = "[[" + string.Join(",", Enumerable.Range(1, 7).Select(r => Card(1, r))) + "]]";

	[Fact]
	public void TheEndOfAHandShowsScoresDeadwoodAndRoundsAndTheNextRoundFollows()
	{
		FindMatch(firstTurn: 2);
		GSServerStandIn.PushPacket(113, RTData.Get().SetInt(1, 2));   // Bob knocks: the server asks for the player's hand
		EngineHost.Run(3);
		// Op 211 carries the player's whole hand.
		Assert.Equal(Ids(Cards(HandWith())), Ids(Cards(Sent(211).GetString(1))));

		string bobsSets = "[[" + string.Join(",", Enumerable.Range(9, 4).Select(r => Card(4, r))) + "],[" + Card(1, 12) + "," + Card(2, 12) + "," + Card(3, 12) + "]]";
		// Bob's deadwood is maça Ace and maça 3, 1 + 3 = 4. The player's is kupa 2, karo 5 and
		// karo 6, 2 + 5 + 6 = 13. Bob scores the difference, 13 - 4 = 9.
		GSServerStandIn.PushPacket(105, HandEnd(2, bobsSets, "[" + Card(4, 1) + "," + Card(4, 3) + "]", MySets, "[" + Card(3, 2) + "," + Card(2, 5) + "," + Card(2, 6) + "]",
			"[{'winner':2,'score':9,'endResult':0}]", "{'isCompleted':false,'gameWinner':-1}"));
		Seconds(3);
		Assert.True(table.EndGameScreen.activeSelf);
		Assert.Equal("13", table.playerDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);   // deadwood
		Assert.Equal("4", table.enemyDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
		Assert.Equal(" / 50", table.endScreenPlayerScoreText2.text);
		Seconds(4);
		Assert.Equal("0 ", table.endScreenPlayerScoreText.text);   // the hand's score has flown to the totals
		Assert.Equal("9 ", table.endScreenEnemyScoreText.text);
		Assert.Contains("ROUND", table.nextRoundText.text);
		Assert.Equal("9 / 50", table.RoundEnemyText.text);   // the rounds
		Transform row = table.roundScrollContent.transform.GetChild(0);
		// The row's texts are 0, 1 and 9.
		Assert.Equal(new[] { "0", "1", "9" }, new[] { 1, 2, 3 }.Select(i => row.GetChild(i).GetComponent<Text>().text));
		Seconds(6);
		// After 3 + 4 + 6 s the end screen's time is over and the hand is cleared.
		Assert.Empty(Uc.myCards);   // the end screen's time is over

		// The next deal swaps kupa 2 for kupa 3, so the test can tell it from the first deal.
		GSServerStandIn.PushPacket(101, GameStart(1, HandWith().Replace(Card(3, 2), Card(3, 3)), Card(4, 13)).SetInt(8, 0));
		GSServerStandIn.PushPacket(116, RTData.Get());   // the next round
		Seconds(2);
		Assert.Equal(10, Uc.myCards.Count);
		Assert.Contains(Uc.myCards, c => Name(c) == "kupa 3");
		Assert.Equal("9", table.scoreEnemy.GetComponent<Text>().text);
		Assert.False(table.EndGameScreen.activeSelf);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void TheLastHandEndsTheGameWithTheWinnersGoldAndTheWayOut()
	{
		FindMatch(firstTurn: 2);
		// The player wins the last hand, and his gold is set to the winnerGold of 1180.
		GSServerStandIn.PushPacket(105, HandEnd(1, MySets, "[" + Card(3, 2) + "]", "[]", "[" + Card(4, 1) + "]",
			"[{'winner':1,'score':30,'endResult':0},{'winner':1,'score':25,'endResult':1}]",
			"{'isCompleted':true,'gameWinner':1,'winnerGold':1180,'loserGold':600,'winnerXp':50,'loserXp':10,'winnerJackpot':20}"));
		Seconds(1);
		Assert.Equal(1180, Uc.playerProfileClass.gold);
		Assert.True(table.LeaveGameButton.activeSelf);
		Assert.Contains("GAME", table.nextRoundText.text);
		Seconds(4);
		Assert.Contains("WinnerPanel", table.endScreenRounds.GetComponent<Animator>().played);
		Assert.Equal("+50", table.winnerExpTitle.text);
		Assert.Equal(0, Uc.myEndScore);   // the next game starts from 0
		Assert.False(ExceptionLogged());
	}

	/// <summary>The server's rematch (109): the player leaves the session and searches again, the search pop-up's dots cycling.</summary>
	[Fact]
	public void ARematchLeavesTheSessionAndSearchesAgainWithTheDotsCycling()
	{
		FindMatch();
		// Clears the requests and puts back a backend that has no match for the new search.
		lock (requests) requests.Clear();
		PlayerBackend();   // no match for the new search
		GSServerStandIn.PushPacket(109, RTData.Get());
		EngineHost.Run(3);
		Assert.Equal(new[] { 206 }, SentCodes);
		Assert.True(table.findingPlayersPopUp.activeSelf);
		Text dots = Object.FindObjectOfType<ThreeDots>().text1;
		var seen = new List<string>();
		// Steps 150 frames and records each change of the text, so the cycle "", ".", "..", "..."
		// can be checked in order.
		for (int i = 0; i < 150; i++)
		{
			EngineHost.Step();
			if (seen.Count == 0 || seen[^1] != dots.text) seen.Add(dots.text);
		}
		Assert.Equal(new[] { "", ".", "..", "...", ".", "..", "..." }, seen.Take(7));
		Assert.Single(requests, r => r.StartsWith("MatchmakingRequest {\"matchShortCode\""));   // the new search
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ASessionThatNeverComesUpFallsBackToAGameAgainstTheComputer()
	{
		FindMatch(connect: false);
		// State 2 means START_RT_SESSION has arrived but the session has not connected.
		Assert.True(EngineHost.RunUntil(() => Uc.PlayerFindingState == 2, 30));   // START_RT_SESSION came
		Seconds(7);
		// At 7 s no bot game has been asked for yet. At 8.5 s the search has been cancelled and a
		// CreateGame sent.
		Assert.Equal(0, Requests("SINGLE_PLAYER_REQUEST_2"));
		Seconds(1.5f);   // 8 s after START_RT_SESSION
		Assert.Equal(1, Requests("MATCH_CANCEL"));
		Assert.Equal(1, Requests("\"requestAction\":\"CreateGame\""));
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && Uc.noServerGame && Uc.myCards.Count == 10, 300));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AnErrorFromTheServerLeavesTheGameForTheMenu()
	{
		FindMatch();
		// A server ERROR makes the player leave with 206. The session is dropped and the menu,
		// scene 2, comes back.
		GSServerStandIn.PushPacket(100, RTData.Get().SetString(1, "ERROR"));
		EngineHost.Run(3);
		Assert.Equal(new[] { 206 }, SentCodes);   // leaving
		Assert.False(GSServerStandIn.RealtimeConnected);
		Assert.Equal(2, ActiveScene);
	}
}
