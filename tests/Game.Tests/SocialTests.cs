/*
 * Tests the main menu's social screen against the scripted backend. Each test overrides answers
 * such as LB_GET_ENTRIES_MULTIPLE, GET_FRIENDS or LOBBY_REQUEST before reaching the menu and
 * pushes backend messages with Push. It then checks the leaderboard rows, pop-ups and countdown
 * texts that SocialController and MainMenuController show, and the requests they send. Entry
 * builds one board row in the backend's single-quoted JSON. FriendsTab leads a Facebook player to
 * the friends tab and, by default, to a friend's card, where the challenge tests start. SeenInMenu
 * gives the short readers the asserts use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 9: leaderboards, friend requests, challenges and lobby invites in the main menu; job 15: a Facebook player's friends.</summary>
public class SocialTests : GameTest
{
	/// <summary>
	/// Every test starts with the player's backend answering, so each one only overrides the
	/// answers it needs.
	/// </summary>
	public SocialTests() { PlayerBackend(); }

	static UltimateController UC => UltimateController.Instance;

	/// <summary>
	/// Every row has level 5 with 9000 gold and wealth; only the rank, id, name, goldEarned and
	/// picture URL vary. For example, Entry(4, "q4", "Ed", -50) gives a row that earned -50.
	/// </summary>
	static string Entry(int rank, string id, string name, long earned, string picture = "") =>
		"{'rank':" + rank + ",'playerId':'" + id + "','displayName':'" + name + "','level':5,'gold':9000,'wealth':9000,'goldEarned':" + earned + ",'imageUrl':'" + picture + "'}";

	[Fact]
	public void DailyLeaderboardIsFilledFromTheBackendsAnswer()
	{
		// Bob Stone's picture URL is no image, and Ed's -50 gives the fourth row its red arrow.
		answers["LB_GET_ENTRIES_MULTIPLE"] = "{'scriptData':{'entries_LB_DAILY_MOST_EARNING':[" + Entry(1, "q1", "Bob Stone", 500, "http://graph.facebook.com/456/picture") + ","
			+ Entry(2, "q2", "Cy", 300) + "," + Entry(3, "q3", "Di", 200) + "," + Entry(4, "q4", "Ed", -50) + "]}}";
		MainMenuController menu = ToMenu();
		menu.OpenSocialMenu();
		EngineHost.Run(10);

		SocialController social = menu.GetComponent<SocialController>();
		Assert.True(social.socialMenu.activeSelf);
		Assert.True(social.socialMenuDailyScroll.activeSelf);
		LeaderboardItem top1 = social.socialDailyTop1.GetComponent<LeaderboardItem>();
		// A name is cut to the first name plus the last name's initial, so Bob Stone becomes Bob
		// S.
		Assert.Equal("Bob S.", top1.Name.Text());
		// a picture that is no image falls back to the first avatar
		Assert.Same(Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)), top1.Avatar.GetComponent<Image>().sprite);
		// The first three ranks have their own top slots, which makes rank 4 the first child of
		// the scrolling content.
		LeaderboardItem fourth = social.socialMenuDailyContent.transform.GetChild(0).GetComponent<LeaderboardItem>();
		Assert.Equal("#4", fourth.Rank.Text());
		Assert.Equal(Color.red, fourth.Arrow.color);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void APlayersOwnEntryInTheFirstRowsOfTheWeeklyBoardIsShown()
	{
		answers["LB_GET_ENTRIES_MULTIPLE"] = "{'scriptData':{'entries_LB_WEEKLY_MOST_EARNING':[" + Entry(1, "q1", "Bob", 500) + "," + Entry(2, "q2", "Cy", 300) + ","
			+ Entry(3, "q3", "Di", 200) + "," + Entry(4, "q4", "Ed", 150) + "],'me_LB_WEEKLY_MOST_EARNING':" + Entry(5, "p1", "Ann Lee", 100) + "}}";
		MainMenuController menu = FacebookToMenu();
		SocialController social = menu.GetComponent<SocialController>();
		menu.OpenSocialMenu();
		EngineHost.Run(10);
		// Button 2 switches to the weekly board.
		social.SocialMenuButtonPressed(2);
		EngineHost.Run(3);
		Assert.False(ExceptionLogged());
		Assert.True(social.socialMenuWeeklyScroll.activeSelf);
		Assert.Equal("Ann L.", social.socialWeeklyMe.Name.Text());
	}

	[Fact]
	public void GuestsOwnEntryTakesItsPlaceOnTheBoardsAndTheFriendsTabAsksForALogin()
	{
		// The guest row has rank 0, and the all-time copy has its 9000 figures raised to 9500, so
		// the two guest rows differ.
		string guest = Entry(0, "p1", "Ann Lee", 400);
		answers["LB_GET_ENTRIES_MULTIPLE"] = "{'scriptData':{'entries_LB_ALLTIME_MOST_WEALTH':[" + Entry(1, "q1", "Bob", 500) + "],'guest_LB_ALLTIME_MOST_WEALTH':"
			+ guest.Replace("9000", "9500") + ",'entries_LB_DAILY_MOST_EARNING':[" + Entry(1, "q1", "Bob", 500) + "," + Entry(2, "q2", "Cy", 300) + "],'guest_LB_DAILY_MOST_EARNING':" + guest + "}}";
		MainMenuController menu = ToMenu();
		// From q1 and the guest, the all-time board keeps only p1. From q1, q2 and the guest, the
		// daily board gives q1 then p1.
		Assert.Equal(new[] { "p1" }, UC.leaderboardAllTime.Select(e => e.playerId));
		Assert.Equal(new[] { "q1", "p1" }, UC.leaderboardDaily.Select(e => e.playerId));

		SocialController social = menu.GetComponent<SocialController>();
		menu.OpenSocialMenu();
		// Button 3 is the friends tab, which asks a guest to log in.
		social.SocialMenuButtonPressed(3);
		Assert.True(social.loginScreen.activeSelf);
	}

	[Fact]
	public void FriendRequestReceivedIsAcceptedOrRejectedThroughItsPopUp()
	{
		MainMenuController menu = ToMenu();
		// Push delivers a backend script message, and the pop-up shows once a few frames have run.
		Push("FRIEND_REQUEST_INVITE", "{'friendRequestData':{'senderId':'p9','senderName':'Zoe'}}");
		EngineHost.Run(3);
		Assert.Equal("Zoe has sent you a friend request", menu.friendRequestPopUp.PopUpText());
		Assert.Contains("PopUpCome", menu.friendRequestPopUp.Played());

		// An argument of 1 accepts and 2 rejects; both send FRIEND_REQUEST naming p9, with the
		// action in the same request.
		menu.AcceptRejectFriendRequest(1);
		EngineHost.Run(10);
		Assert.True(requests.Has("FRIEND_REQUEST", "\"targetPlayerId\":\"p9\"", "Accept"));
		Assert.Equal(2, Requests("GET_FRIENDS"));
		menu.AcceptRejectFriendRequest(2);
		EngineHost.Run(10);
		Assert.True(requests.Has("FRIEND_REQUEST", "p9", "Reject"));
		Assert.Equal("PopUpGo", menu.friendRequestPopUp.Played().Last());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void FriendRequestIsIgnoredWhenTheSettingIsOff()
	{
		// Turning the player's friendRequest setting off makes the same push show no pop-up.
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'friendRequest':true", "'friendRequest':false");
		MainMenuController menu = ToMenu();
		Push("FRIEND_REQUEST_INVITE", "{'friendRequestData':{'senderId':'p9','senderName':'Zoe'}}");
		EngineHost.Run(3);
		Assert.Empty(menu.friendRequestPopUp.Played());
	}

	/// <summary>
	/// A Facebook player (friends: Bob in the game, Cy on Facebook) opens the friends tab, which lists the friends of the
	/// backend's friends board, and presses the first friend's row: the friend's card.
	/// </summary>
	SocialController FriendsTab(bool openCard = true)
	{
		// f1 is a friend in the game and f2 a friend on Facebook. The board also holds the
		// stranger zz, whom the friends tab must leave out.
		answers["GET_FRIENDS"] = "{'scriptData':{'ingames':[{'playerId':'f1','displayName':'Bob Ray','level':4}],'socials':[{'playerId':'f2','displayName':'Cy Fox','level':2}]}}";
		answers["LB_GET_ENTRIES_MULTIPLE"] = "{'scriptData':{'entries_LB_ALLTIME_MOST_WEALTH':[" + Entry(1, "f1", "Bob Ray", 100) + "," + Entry(2, "zz", "Stranger", 90) + ","
			+ Entry(3, "f2", "Cy Fox", 80) + "]}}";
		MainMenuController menu = FacebookToMenu();
		SocialController social = menu.GetComponent<SocialController>();
		menu.OpenSocialMenu();
		EngineHost.Run(10);
		social.SocialMenuButtonPressed(3);
		// socialFriendTop1 is Bob Ray's row, and tapping it opens his card, the starting point of
		// the challenge tests.
		if (openCard) social.socialFriendTop1.GetComponent<Button>().onClick.Invoke();
		EngineHost.Run(10);
		return social;
	}

	[Fact]
	public void AFacebookPlayersFriendsTabListsTheFriendsAndInvitesMore()
	{
		string invite = null;
		SocialController social = FriendsTab(false);
		Assert.False(social.loginScreen.activeSelf);
		// The friends board keeps f1 and f2 in board order and leaves zz out.
		Assert.Equal(new[] { "f1", "f2" }, UC.leaderboardFriends.Select(e => e.playerId));
		Assert.Equal("Bob R.", social.socialFriendTop1.GetComponent<LeaderboardItem>().Name.Text());
		Assert.Equal("Cy F.", social.socialFriendTop2.GetComponent<LeaderboardItem>().Name.Text());
		Push("FRIEND_REQUEST_INVITE", "{'friendRequestData':{'senderId':'p9','senderName':'Zoe'}}");
		EngineHost.Run(3);
		social.mainMenuController.AcceptRejectFriendRequest(1);   // the board is built again
		EngineHost.Run(10);
		social.SocialMenuButtonPressed(3);
		social.socialFriendTop1.GetComponent<Button>().onClick.Invoke();
		EngineHost.Run(10);
		Assert.Contains("PopUpCome", social.mainMenuController.friendRequestPopUp.Played());
		// After the board was rebuilt and the row tapped again, exactly one request names f1 as
		// its target.
		Assert.Equal(1, Requests("\"targetPlayerId\":\"f1\""));

		// The handler records the AppRequest argument and answers with a request id, so the
		// invite's message can be read back.
		Facebook.Unity.FacebookStandIn.Handler = (call, argument) => { if (call == "AppRequest") invite = argument; return "{\"request\":\"r1\"}"; };
		social.InviteFriends();
		Assert.Equal("Hey! Come and play this awesome game!", invite);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ChallengeInviteCountsDownAndIsWithdrawnWhenUnanswered()
	{
		SocialController social = FriendsTab();
		Assert.Equal("Bob R.", social.socialMenuFriendsTopStats[0].text);
		Assert.Contains("Come", social.StatsMenu.played);
		Assert.Equal(50, UC.bet); // half the max bet of the first room, for the lower level of the two (the player's 3)
		// The 3-second expiry drives the WAITING countdown on the play button.
		answers["LOBBY_REQUEST"] = "{'scriptData':{'expiresInSecond':3}}";

		social.SocialFriendChallenge();
		EngineHost.Run(5);
		Assert.True(requests.Has("LOBBY_REQUEST", "\"roomId\":1", "\"bet\":50", "\"targetPlayerId\":\"f1\"", "Invite"));
		Assert.Equal("WAITING (3)", social.createRoomItem.PlayButtonText.text);
		// At 30 frames a second, 65 frames after the invite the count reads 1. The next 40 pass
		// the expiry, and the game sends Leave and closes the challenge.
		EngineHost.Run(60);
		Assert.Equal("WAITING (1)", social.createRoomItem.PlayButtonText.text);
		EngineHost.Run(40);
		Assert.True(requests.Has("LOBBY_REQUEST", "f1", "Leave"));
		Assert.Contains("CreateRoomCloseChallenge", social.mainMenuController.canvas.Played());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ChallengeAcceptedByTheFriendStopsTheWaitAndCountsToTheStart()
	{
		SocialController social = FriendsTab();
		answers["LOBBY_REQUEST"] = "{'scriptData':{'expiresInSecond':3}}";
		social.SocialFriendChallenge();
		EngineHost.Run(5);
		// The friend accepts: the lobby owned by p1 starts in 5 seconds, and p1 holds peer 1.
		Push("LOBBY_ACCEPT", "{'startsInSecond':5,'lobbyInfo':{'ownerId':'p1','matchData':{'score':50},"
			+ "'participants':[{'playerId':'p1','peerId':1,'participantData':{'bet':500}},{'playerId':'f1','peerId':2,'participantData':{'bet':500}}]}}");
		EngineHost.Run(3);
		Assert.Equal("STARTS IN 5", social.createRoomItem.PlayButtonText.text);
		Assert.Equal(1, UC.playerProfileClass.peerId);
		// The 100 frames pass the 3-second expiry, yet an accepted challenge must send no Leave
		// and stay uncancelled.
		EngineHost.Run(100);
		Assert.Equal(0, Requests("Leave"));
		Assert.False(social.isCancelChallenge);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ChallengeToAnOfflineFriendShowsTheOfflinePopUp()
	{
		SocialController social = FriendsTab();
		// The PLAYER_OFFLINE cause opens the offline pop-up and leaves WAITING without a count.
		answers["LOBBY_REQUEST"] = "{'error':{'cause':'PLAYER_OFFLINE'}}";
		social.SocialFriendChallenge();
		EngineHost.Run(10);
		Assert.Contains("PopUpCome", social.friendOfflinePopup.Played());
		Assert.Equal("WAITING", social.createRoomItem.PlayButtonText.text);
		social.SocialFriendOfflineOkButtonPressed();
		// OK on the offline pop-up makes the leave button usable again.
		Assert.True(social.leaveButton.interactable);
	}

	[Fact]
	public void LobbyInviteShowsItsCountdownAndIsAccepted()
	{
		MainMenuController menu = ToMenu();
		// The invite comes from f1 for room 2, with score 100 and bet 2000, and expires in 10
		// seconds.
		Push("LOBBY_INVITE", "{'ownerId':'f1','ownerProfile':{'displayName':'Bob'},'roomId':2,'score':100,'bet':2000,'expiresInSecond':10}");
		EngineHost.Run(3);
		Text accept = menu.challengeRequestPopUpAcceptButton.transform.GetChild(0).GetComponent<Text>();
		Assert.Equal("Bob has sent you a match invite", menu.challengeRequestPopUp.PopUpText());
		Assert.Equal("ACCEPT (10)", accept.text);
		// The 31 frames, a little over a second, lower the count by one.
		EngineHost.Run(31);
		Assert.Equal("ACCEPT (9)", accept.text);

		menu.AcceptChallengeButtonPressed();
		EngineHost.Run(10);
		// Accepting sends the invite's room, score and bet back to the owner f1 and leaves the
		// accept button disabled.
		Assert.True(requests.Has("LOBBY_REQUEST", "\"roomId\":2", "\"score\":100", "\"bet\":2000", "\"targetPlayerId\":\"f1\"", "Accept"));
		Assert.False(menu.challengeRequestPopUpAcceptButton.GetComponent<Button>().interactable);
		Assert.False(ExceptionLogged());
	}
}

/// <summary>What the tests read: a text, a pop-up's message, the states an animator played, a request.</summary>
static class SeenInMenu
{
	public static string Text(this GameObject g) => g.GetComponent<Text>().text;

	/// <summary>A pop-up's message, which the game writes at its child 1/2 (or another line of child 1).</summary>
	public static string PopUpText(this GameObject popUp, int line = 2) => popUp.transform.GetChild(1).GetChild(line).gameObject.Text();

	/// <summary>
	/// This returns the Animator's own list, not a copy, so clearing it resets what later asserts
	/// see.
	/// </summary>
	public static List<string> Played(this GameObject g) => g.GetComponent<Animator>().played;

	/// <summary>Whether one request holds all the parts.</summary>
	public static bool Has(this List<string> requests, params string[] parts)
	{
		// The list is locked because the backend adds to it while the game runs. The result is
		// true only if one single request contains every part, so parts split over two requests do
		// not count.
		lock (requests) return requests.Any(r => parts.All(r.Contains));
	}
}
