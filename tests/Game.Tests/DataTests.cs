/*
 * Checks that FSerializer carries the game's data classes through JSON. A nested save is written
 * and read back field by field, malformed input is refused, and literal backend payloads land in
 * the profile, start-of-match and end-of-game classes. A last test checks that
 * Utilities.ContainsCard matches on cardId.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>The game's data classes as FSerializer fills them from the backend's JSON and writes them back.</summary>
public class DataTests : GameTest
{
	[Fact]
	public void FSerializerRoundTripsASavedMatch()
	{
		// The save mixes an int, a list built through CardSaveInfo's constructor, nested objects
		// and enum values, so one round trip exercises each kind of member.
		var save = new NoServerSaveData
		{
			gameState = 3,
			myCards = new List<CardSaveInfo> { new CardSaveInfo(12, 25, 3, 11, "kupa") },
			singlePlayerClass = new SinglePlayer { roomId = "r7", bet = 500, bot = new PlayerProfile { displayName = "Bot", cheatPercent = 30 } },
			packet103 = new PacketManager103 { endResult = gameEnds.Undercut, rounds = new List<Rounds> { new Rounds { winner = 2, score = 31, endResult = gameEnds.Gin } } },
		};
		// Only handAfterLayoff is assigned here, so this line relies on PacketManager103 already
		// holding a non-null me, since the initializer above never sets it.
		save.packet103.me.handAfterLayoff = new PlayerHand { sets = new List<List<CardInfo>> { new List<CardInfo> { new CardInfo { cardId = 40, suit = 4, rank = 1 } } } };

		NoServerSaveData back = FSerializer.FromJson<NoServerSaveData>(FSerializer.ToJson(save));

		Assert.Equal(3, back.gameState);
		CardSaveInfo card = Assert.Single(back.myCards);
		// The expected tuple follows the constructor's argument order (12, 25, 3, 11, "kupa"), so
		// a swapped assignment inside CardSaveInfo fails here too.
		Assert.Equal((12, 25, 3, 11, "kupa"), (card.value, card.cardId, card.sortValue, card.value2, card.suit));
		Assert.Equal(("r7", 500L, "Bot", 30), (back.singlePlayerClass.roomId, back.singlePlayerClass.bet, back.singlePlayerClass.bot.displayName, back.singlePlayerClass.bot.cheatPercent));
		Assert.Equal(gameEnds.Undercut, back.packet103.endResult);
		Assert.Equal(gameEnds.Gin, back.packet103.rounds[0].endResult);
		Assert.Equal(40, back.packet103.me.handAfterLayoff.sets[0][0].cardId);
	}

	[Fact]
	public void FSerializerRejectsBrokenJson()
	{
		// This JSON is cut off mid-object. ThrowsAny accepts any exception type, so the test does
		// not pin which one the serializer raises.
		Assert.ThrowsAny<Exception>(() => FSerializer.FromJson<PlayerProfileHelper>("{\"profile\":{\"level\":7,"));
		// This JSON is well formed but gives level as a string, where the class holds a number,
		// and it must also be refused.
		Assert.ThrowsAny<Exception>(() => FSerializer.FromJson<PlayerProfileHelper>("{\"profile\":{\"level\":\"seven\"}}"));
	}

	[Fact]
	public void BackendProfilePacket1001AndEndOfGamePacketComeOutInTheRightFields()
	{
		// GET_PLAYER_INFO's script data (Listener, GSHelper, MainMenuController)
		PlayerProfile profile = FSerializer.FromJson<PlayerProfileHelper>(
			"{\"profile\":{\"playerId\":\"p1\",\"displayName\":\"Deniz\",\"level\":7,\"xp\":120,\"gold\":3000000000," +
			"\"avatarId\":\"a3\",\"cardBackId\":\"b2\",\"statistics\":{\"gamesPlayed\":10,\"wins\":6,\"maxJackpot\":9000}}}").profile;
		// 3000000000 is above int.MaxValue (2147483647), so this passes only if gold is read as a
		// 64-bit value.
		Assert.Equal(("p1", "Deniz", 7, 120, 3000000000L), (profile.playerId, profile.displayName, profile.level, profile.xp, profile.gold));
		Assert.Equal(("a3", "b2"), (profile.avatarId, profile.cardBackId));
		Assert.Equal((10, 6, 9000L), (profile.statistics.gamesPlayed, profile.statistics.wins, profile.statistics.maxJackpot));

		// op 101 (the 1001 packet): fields 2, 3, 4 and 6 as Listener reads them into RTPacket1001
		var start = new RTPacket1001
		{
			handCards = FSerializer.FromJson<List<CardInfo>>("[{\"cardId\":1,\"suit\":1,\"rank\":1},{\"cardId\":51,\"suit\":4,\"rank\":12}]"),
			discard = FSerializer.FromJson<CardInfo>("{\"cardId\":20,\"suit\":2,\"rank\":7}"),
			otherProfile = FSerializer.FromJson<RealTimePlayerInfo>("{\"playerId\":\"p2\",\"peerId\":2,\"displayName\":\"Ece\",\"level\":4,\"gold\":1500,\"wins\":3}"),
			startInfo = FSerializer.FromJson<MyStartInfo>("{\"jackpot\":25000}"),
		};
		Assert.Equal((51, 4, 12), (start.handCards[1].cardId, start.handCards[1].suit, start.handCards[1].rank));
		Assert.Equal(7, start.discard.rank);
		Assert.Equal(("p2", 2, "Ece", 4, 1500L, 3), (start.otherProfile.playerId, start.otherProfile.peerId, start.otherProfile.displayName, start.otherProfile.level, start.otherProfile.gold, start.otherProfile.wins));
		Assert.Equal(25000L, start.startInfo.jackpot);

		// the end-of-game packet's first part (Listener, op 105 and resume)
		PacketManager103 end = FSerializer.FromJson<PacketManager103>(
			"{\"winner\":1,\"endResult\":\"Gin\",\"autoPlayMillis\":4000,\"errorCode\":0,\"discard\":{\"cardId\":9,\"suit\":1,\"rank\":9}," +
			"\"knocker\":{\"peerId\":1,\"handBeforeLayoff\":{\"sets\":[[{\"cardId\":2,\"suit\":1,\"rank\":2},{\"cardId\":3,\"suit\":1,\"rank\":3}]],\"deadwoods\":[]}," +
			"\"handAfterLayoff\":{\"sets\":[],\"deadwoods\":[]}}," +
			"\"other\":{\"peerId\":2,\"handBeforeLayoff\":{\"sets\":[],\"deadwoods\":[{\"cardId\":13,\"suit\":1,\"rank\":13}]},\"handAfterLayoff\":{\"sets\":[],\"deadwoods\":[]}}}");
		// endResult arrives as the enum's name "Gin" and is read into gameEnds.Gin, and
		// autoPlayMillis 4000 is compared as a long.
		Assert.Equal((1, gameEnds.Gin, 4000L, 9), (end.winner, end.endResult, end.autoPlayMillis, end.discard.cardId));
		Assert.Equal((1, 3), (end.knocker.peerId, end.knocker.handBeforeLayoff.sets[0][1].cardId));
		Assert.Equal((2, 13), (end.other.peerId, end.other.handBeforeLayoff.deadwoods[0].rank));
	}

	[Fact]
	public void UtilitiesContainsCardFindsACardByIdAndMissesOneNotThere()
	{
		var hand = new List<CardInfo> { new CardInfo { cardId = 4, suit = 1, rank = 5 }, new CardInfo { cardId = 33, suit = 3, rank = 8 } };
		// Card 33 is in the hand. 5 is the rank of card 4 but no card's id, so the false result
		// shows the search goes by cardId alone.
		Assert.True(Utilities.ContainsCard(hand, 33));
		Assert.False(Utilities.ContainsCard(hand, 5));
	}
}
