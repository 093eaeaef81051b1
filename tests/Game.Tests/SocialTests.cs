using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu (scene 2) reached as the game reaches it: splash, device login, menu start, with the
/// backend's answers from the stand-in's handler and the connectivity probe answered on this machine.
/// </summary>
public abstract class MenuSceneTest : GameTest
{
	protected readonly List<string> sent = new List<string>();
	protected Func<string, GSData, string> answer = (key, d) => null;
	protected string friends = "[{\"playerId\":\"f1\",\"displayName\":\"Ann Lee\",\"level\":4}]";
	protected long myGold = 2000;

	protected MainMenuController Menu => GameObject.Find("Controller").GetComponent<MainMenuController>();
	protected static UltimateController UC => MonoSingleton<UltimateController>.Instance;

	protected void OpenMenu()
	{
		EngineHost.WebHost = LocalWeb;
		Backend((type, d) =>
		{
			if (type == "DeviceAuthenticationRequest") return "{\"userId\":\"me1\",\"displayName\":\"Me\",\"scriptData\":{\"extra\":{\"appRateBonus\":100}}}";
			string key = d.GetString("eventKey");
			lock (sent) sent.Add(d.JSON);
			string a = answer(key, d);
			if (a != null) return a;
			switch (key)
			{
				case "GET_PLAYER_INFO": return "{\"scriptData\":{\"profile\":{\"playerId\":\"me1\",\"displayName\":\"Me\",\"level\":3,\"gold\":" + myGold + "},"
					+ "\"settings\":{\"friendRequest\":true,\"challengeRequests\":true},\"rewardedVideo\":{},\"inbox\":{\"friends\":[],\"matches\":[],\"gifts\":[],\"transactions\":[]}}}";
				case "GET_FRIENDS": return "{\"scriptData\":{\"ingames\":" + friends + ",\"socials\":[]}}";
				case "GET_META_DATA": return "{\"scriptData\":{\"items\":[],\"rooms\":[{\"roomId\":1,\"minBet\":100,\"maxBet\":1000,\"betStep\":10,\"scores\":[50,100]},"
					+ "{\"roomId\":2,\"minBet\":1000,\"maxBet\":10000,\"betStep\":100,\"scores\":[50,100]},{\"roomId\":3,\"minBet\":10000,\"maxBet\":100000,\"betStep\":1000,\"scores\":[50,100]}]}}";
			}
			return "{\"scriptData\":{}}";
		});
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 200));
		UC.isPrivacyShowed = true;
		GameObject.Find("Controller").GetComponent<FullLoginScript>().DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 200));
		MainMenuController menu = Menu;
		menu.createRoomItem.MyGoldText.AddComponent<Text>(); menu.accountSettingsName.AddComponent<Text>(); menu.accountSettingFrame.AddComponent<Image>();
		menu.avatarMask.AddComponent<Animator>(); menu.settingsMenu.SetActive(false);
		EngineHost.Run(20);
		lock (sent) sent.Clear();
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
	}

	/// <summary>Pushes a script message as the backend does.</summary>
	protected static void Push(string json)
	{
		GSServerStandIn.PushMessage(GSServerStandIn.Data("{\"@class\":\".ScriptMessage\",\"data\":" + json + "}"));
		EngineHost.Run(3);
	}

	protected bool Sent(params string[] parts) { lock (sent) return sent.Any(s => parts.All(s.Contains)); }

	protected static void Settle() { EngineHost.Run(10); }

	/// <summary>A row prefab: the holder script with its fields as its children, Text on its GameObject fields.</summary>
	protected static T Row<T>(GameObject go) where T : Component
	{
		T item = go.GetComponent<T>() ?? go.AddComponent<T>();
		EngineHost.FillInspector(item);
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			GameObject g = f.GetValue(item) is Component c ? c.gameObject : f.GetValue(item) as GameObject;
			if (g == null || g == go) continue;
			if (g.transform.parent == null) g.transform.SetParent(go.transform, false);
			if (f.FieldType == typeof(GameObject) && g.GetComponent<Text>() == null) g.AddComponent<Text>();
		}
		return item;
	}

	/// <summary>A pop-up prefab: an Animator, and the message text at child 1/2 and the button text at 1/3/0.</summary>
	protected static Animator Popup(GameObject p)
	{
		var body = new GameObject("Body"); new GameObject("Top").transform.SetParent(p.transform, false); body.transform.SetParent(p.transform, false);
		for (int i = 0; i < 4; i++) new GameObject("T" + i, typeof(Text)).transform.SetParent(body.transform, false);
		new GameObject("Label", typeof(Text)).transform.SetParent(body.transform.GetChild(3), false);
		return p.GetComponent<Animator>() ?? p.AddComponent<Animator>();
	}

	protected static string PopupText(GameObject p) => p.transform.GetChild(1).GetChild(2).GetComponent<Text>().text;

	protected static bool NoException() { lock (EngineHost.Logged) return !EngineHost.Logged.Any(l => l.StartsWith("Exception")); }
}

public class SocialTests : MenuSceneTest
{
	SocialController Social => GameObject.Find("Controller").GetComponent<SocialController>();

	static string Entry(int rank, string id, string name, long earned) =>
		"{\"rank\":" + rank + ",\"playerId\":\"" + id + "\",\"displayName\":\"" + name + "\",\"level\":5,\"gold\":9000,\"wealth\":9000,\"goldEarned\":" + earned + "}";

	[Fact]
	public void DailyLeaderboardIsFilledFromTheBackendsAnswer()
	{
		answer = (key, d) => key == "LB_GET_ENTRIES_MULTIPLE" && d.JSON.Contains("\"social\":0")
			? "{\"scriptData\":{\"entries_LB_DAILY_MOST_EARNING\":[" + Entry(1, "p1", "Bob Stone", 500) + "," + Entry(2, "p2", "Cy", 300) + ","
				+ Entry(3, "p3", "Di", 200) + "," + Entry(4, "p4", "Ed", -50) + "]}}" : null;
		OpenMenu();
		SocialController social = Social;
		LeaderboardItem top1 = Row<LeaderboardItem>(social.socialDailyTop1), row = Row<LeaderboardItem>(social.socialDailyListBase);
		Row<LeaderboardItem>(social.socialDailyTop2); Row<LeaderboardItem>(social.socialDailyTop3);

		Menu.OpenSocialMenu();
		Settle();

		Assert.True(social.socialMenu.activeSelf);
		Assert.True(social.socialMenuDailyScroll.activeSelf);
		Assert.Equal("Bob S.", top1.Name.GetComponent<Text>().text);
		LeaderboardItem fourth = social.socialMenuDailyContent.transform.GetChild(0).GetComponent<LeaderboardItem>();
		Assert.NotSame(row, fourth);
		Assert.Equal("#4", fourth.Rank.GetComponent<Text>().text);
		Assert.Equal(Color.red, fourth.Arrow.color);
		Assert.True(NoException());
	}

	[Fact]
	public void GuestsOwnEntryTakesItsPlaceOnTheAllTimeAndDailyBoards()
	{
		string guest = Entry(0, "me1", "Me", 400);
		answer = (key, d) => key == "LB_GET_ENTRIES_MULTIPLE" && d.JSON.Contains("\"social\":0")
			? "{\"scriptData\":{\"entries_LB_ALLTIME_MOST_WEALTH\":[" + Entry(1, "p1", "Bob", 500) + "],\"guest_LB_ALLTIME_MOST_WEALTH\":" + guest.Replace("9000", "9500")
				+ ",\"entries_LB_DAILY_MOST_EARNING\":[" + Entry(1, "p1", "Bob", 500) + "," + Entry(2, "p2", "Cy", 300) + "],\"guest_LB_DAILY_MOST_EARNING\":" + guest + "}}" : null;
		OpenMenu();
		Assert.False(UC.isFacebookLoggedIn);
		Assert.Equal(new[] { "me1" }, UC.leaderboardAllTime.Select(e => e.playerId));
		Assert.Equal(new[] { "p1", "me1" }, UC.leaderboardDaily.Select(e => e.playerId));
	}

	[Fact]
	public void FriendRequestReceivedIsAcceptedOrRejectedThroughItsPopUp()
	{
		OpenMenu();
		Animator popup = Popup(Menu.friendRequestPopUp);
		Push("{\"action\":\"FRIEND_REQUEST_INVITE\",\"content\":{\"friendRequestData\":{\"senderId\":\"p9\",\"senderName\":\"Zoe\"}}}");
		Assert.Equal("Zoe has sent you a friend request", PopupText(Menu.friendRequestPopUp));
		Assert.Contains("PopUpCome", popup.played);

		Menu.AcceptRejectFriendRequest(1);
		Settle();
		Assert.True(Sent("FRIEND_REQUEST", "\"targetPlayerId\":\"p9\"", "Accept"));
		Assert.True(Sent("GET_FRIENDS"));
		Menu.AcceptRejectFriendRequest(2);
		Settle();
		Assert.True(Sent("FRIEND_REQUEST", "p9", "Reject"));
		Assert.Equal("PopUpGo", popup.played.Last());
		Assert.True(NoException());
	}

	[Fact]
	public void FriendRequestIsIgnoredWhenTheSettingIsOff()
	{
		OpenMenu();
		UC.settingsClass.friendRequest = false;
		Animator popup = Popup(Menu.friendRequestPopUp);
		Push("{\"action\":\"FRIEND_REQUEST_INVITE\",\"content\":{\"friendRequestData\":{\"senderId\":\"p9\",\"senderName\":\"Zoe\"}}}");
		Assert.Empty(popup.played);
	}

	/// <summary>Opens the friend's card on the friends leaderboard, as its row's button does.</summary>
	SocialController FriendCard()
	{
		answer = (key, d) => key == "LB_GET_ENTRIES_MULTIPLE" && d.JSON.Contains("\"social\":1")
			? "{\"scriptData\":{\"entries_LB_ALLTIME_MOST_WEALTH\":[" + Entry(1, "f1", "Ann Lee", 100) + "," + Entry(2, "zz", "Stranger", 90) + "]}}" : null;
		OpenMenu();
		SocialController social = Social;
		for (int i = 0; i < 8; i++) social.socialMenuFriendsTopStats.Add(new GameObject("Stat" + i).AddComponent<Text>());
		social.socialMenuFriendsTopScroll.AddComponent<ScrollRect>();
		Row<CreateRoomItem>(social.createRoomItem.gameObject);
		social.toBeActivatedChallenge = new[] { new GameObject("Score", typeof(Text)), new GameObject("Bet", typeof(Text)), new GameObject("Type", typeof(Text)) };
		Menu.challengeRequestPopUpAcceptButton.AddComponent<Button>(); Menu.challengeRequestPopUpRejectButton.AddComponent<Button>();
		Menu.canvas.AddComponent<Animator>();
		Assert.Single(UC.leaderboardFriends);
		social.SocialFriendButtonPressed(0, social.socialFriendTop1);
		Settle();
		return social;
	}

	[Fact]
	public void ChallengeInviteCountsDownAndIsWithdrawnWhenUnanswered()
	{
		SocialController social = FriendCard();
		Assert.Equal("Ann L.", social.socialMenuFriendsTopStats[0].text);
		Assert.Contains("Come", social.StatsMenu.played);
		Assert.Equal(500, UC.bet); // half the max bet of the first room at the player's level 3
		answer = (key, d) => key == "LOBBY_REQUEST" && d.JSON.Contains("Invite") ? "{\"scriptData\":{\"expiresInSecond\":3}}" : null;

		social.SocialFriendChallenge();
		EngineHost.Run(5);
		Assert.True(Sent("LOBBY_REQUEST", "\"roomId\":1", "\"bet\":500", "\"targetPlayerId\":\"f1\"", "Invite"));
		Assert.Equal("WAITING (3)", social.createRoomItem.PlayButtonText.text);
		EngineHost.Run(60);
		Assert.Equal("WAITING (1)", social.createRoomItem.PlayButtonText.text);
		EngineHost.Run(40);
		Assert.True(Sent("LOBBY_REQUEST", "f1", "Leave"));
		Assert.Contains("CreateRoomCloseChallenge", Menu.canvas.GetComponent<Animator>().played);
		Assert.True(NoException());
	}

	[Fact]
	public void ChallengeAcceptedByTheFriendStopsTheWaitAndCountsToTheStart()
	{
		SocialController social = FriendCard();
		answer = (key, d) => key == "LOBBY_REQUEST" ? "{\"scriptData\":{\"expiresInSecond\":3}}" : null;
		social.SocialFriendChallenge();
		EngineHost.Run(5);
		Push("{\"action\":\"LOBBY_ACCEPT\",\"content\":{\"startsInSecond\":5,\"lobbyInfo\":{\"ownerId\":\"me1\",\"matchData\":{\"score\":50},"
			+ "\"participants\":[{\"playerId\":\"me1\",\"peerId\":1,\"participantData\":{\"bet\":500}},{\"playerId\":\"f1\",\"peerId\":2,\"participantData\":{\"bet\":500}}]}}}");
		Assert.Equal("STARTS IN 5", social.createRoomItem.PlayButtonText.text);
		Assert.Equal(1, UC.playerProfileClass.peerId);
		EngineHost.Run(100);
		Assert.False(Sent("Leave"));
		Assert.False(social.isCancelChallenge);
		Assert.True(NoException());
	}

	[Fact]
	public void ChallengeToAnOfflineFriendShowsTheOfflinePopUp()
	{
		SocialController social = FriendCard();
		Animator offline = social.friendOfflinePopup.AddComponent<Animator>();
		answer = (key, d) => key == "LOBBY_REQUEST" ? "{\"error\":{\"cause\":\"PLAYER_OFFLINE\"}}" : null;
		social.SocialFriendChallenge();
		Settle();
		Assert.Contains("PopUpCome", offline.played);
		Assert.Equal("WAITING", social.createRoomItem.PlayButtonText.text);
		social.SocialFriendOfflineOkButtonPressed();
		Assert.True(social.leaveButton.interactable);
	}

	[Fact]
	public void LobbyInviteShowsItsCountdownAndIsAccepted()
	{
		OpenMenu();
		Animator popup = Popup(Menu.challengeRequestPopUp);
		new GameObject("Label", typeof(Text)).transform.SetParent(Menu.challengeRequestPopUpAcceptButton.transform, false);
		Menu.challengeRequestPopUpAcceptButton.AddComponent<Button>(); Menu.challengeRequestPopUpRejectButton.AddComponent<Button>();
		Push("{\"action\":\"LOBBY_INVITE\",\"content\":{\"ownerId\":\"f1\",\"ownerProfile\":{\"displayName\":\"Ann\"},\"roomId\":2,\"score\":100,\"bet\":2000,\"expiresInSecond\":10}}");
		Text accept = Menu.challengeRequestPopUpAcceptButton.transform.GetChild(0).GetComponent<Text>();
		Assert.Equal("Ann has sent you a match invite", PopupText(Menu.challengeRequestPopUp));
		Assert.Equal("ACCEPT (10)", accept.text);
		EngineHost.Run(31);
		Assert.Equal("ACCEPT (9)", accept.text);

		Menu.AcceptChallengeButtonPressed();
		Settle();
		Assert.True(Sent("LOBBY_REQUEST", "\"roomId\":2", "\"score\":100", "\"bet\":2000", "\"targetPlayerId\":\"f1\"", "Accept"));
		Assert.False(Menu.challengeRequestPopUpAcceptButton.GetComponent<Button>().interactable);
		Assert.True(NoException());
	}
}
