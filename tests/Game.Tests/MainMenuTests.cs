using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using GameSparks.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Main menu (scene 2): tables, create room, matchmaking, daily bonus, side menu, settings, help; rewarded video; sounds.</summary>
public class MainMenuTests : GameTest
{
	protected readonly List<GSData> requests = new List<GSData>();
	protected readonly Dictionary<string, string> answers = new Dictionary<string, string>
	{
		["GET_PLAYER_INFO"] = "{'profile':{'playerId':'p1','displayName':'Ann Lee','level':3,'gold':800,'xp':10,'xpForNextLevel':90},'settings':{'sounds':true,'vibration':true}," +
			"'inventory':{'items':[],'rooms':[]},'inbox':{'friends':[],'matches':[],'gifts':[],'transactions':[]},'statistics':{},'rewardedVideo':{'availableInMs':5400000,'remainingVideo':5}}",
		["GET_META_DATA"] = "{'rooms':[{'roomId':2,'unlockLevel':5,'unlockPrice':1000,'minBet':200,'maxBet':1000,'betStep':50,'jackpotPercent':10,'scores':[100,200]}," +
			"{'roomId':1,'unlockLevel':1,'minBet':10,'maxBet':100,'betStep':10,'jackpotPercent':5,'scores':[50,100]}," +
			"{'roomId':3,'unlockLevel':10,'unlockPrice':5000,'minBet':2000,'maxBet':10000,'betStep':500,'jackpotPercent':20,'scores':[150,300]}],'items':[],'dialogs':[]}",
		["GET_FRIENDS"] = "{'ingames':[],'socials':[]}",
		["GET_PRODUCT_LIST"] = null, // the store's list is job 12's; unanswered here
	};
	protected MainMenuController menu;
	protected UltimateController uc => UltimateController.Instance;

	public MainMenuTests()
	{
		// the connectivity probe of every request (http://google.com) is answered here
		EngineHost.WebHost = LocalWeb;
		// the ad SDK's singleton outlives a test: drop the handlers of earlier tests' menus
		foreach (FieldInfo f in typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
			f.SetValue(GoogleMobileAds.Api.RewardBasedVideoAd.Instance, null);
		Backend((type, req) =>
		{
			lock (requests) requests.Add(req);
			if (type == "MatchmakingRequest") return "{}";
			string key = type == "LogEventRequest" ? req.GetString("eventKey") : type;
			if (!answers.TryGetValue(key, out string a)) a = "{}";
			return a == null ? null : a.StartsWith("{'error'") ? a : "{'scriptData':" + a + "}";
		});
	}

	/// <summary>The requests sent: log events by key, matchmaking by "search" or "cancel".</summary>
	protected List<GSData> Sent(string key)
	{
		lock (requests) return requests.Where(r => (r.GetString("eventKey") ?? (r.GetString("matchShortCode") == null ? "" : r.GetString("action") ?? "search")) == key).ToList();
	}

	protected static void Message(string action, string content)
	{
		GSServerStandIn.PushMessage(GSServerStandIn.Data("{'@class':'.ScriptMessage','data':{'action':'" + action + "','content':" + content + "}}"));
		EngineHost.Run(3);
	}

	protected static void NoException()
	{
		lock (EngineHost.Logged) Assert.DoesNotContain(EngineHost.Logged, l => l.StartsWith("Exception"));
	}

	/// <summary>Splash, login scene, then the login scene's loader opens the menu; the menu's objects get what their prefabs hold.</summary>
	protected void OpenMenu()
	{
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 300));
		OpenMenuFromLogin();
	}

	protected void OpenMenuFromLogin()
	{
		UnityEngine.Object.FindObjectOfType<Loader>().LoadMainMenu();
		Assert.Equal(2, ActiveScene);
		menu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
		menu.dailyBonusDays = Enumerable.Range(0, 7).Select(i => Item<DailyBonusItem>("day" + i)).ToArray();
		foreach (var d in menu.dailyBonusDays) { d.Selected.SetActive(false); d.Completed.SetActive(false); }
		menu.dailBonusBonuses = Objects(7);
		menu.allSettings = Objects(9);
		menu.toBeDeactivated = Objects(1);
		menu.toBeActivated = Objects(3);
		menu.table1.Anim.gameObject.AddComponent<SkeletonGraphic>();
		// three tables of the scene (the fill hands the one TableItem it made to all three fields)
		menu.table2 = Item<TableItem>("table2");
		menu.table3 = Item<TableItem>("table3");
		foreach (var c in new Component[] { menu, menu.createRoomItem, menu.table1 }) Dress(c);
		foreach (var t in new[] { menu.table1, menu.table2, menu.table3 }) t.LockScreen.SetActive(false);
		EngineHost.Run(60);
	}

	static T Item<T>(string name) where T : Component { var c = new GameObject(name).AddComponent<T>(); EngineHost.FillInspector(c); Dress(c); return c; }
	static GameObject[] Objects(int n) => Enumerable.Range(0, n).Select(i => Prefab(new GameObject("o" + i))).ToArray();

	/// <summary>A pop-up or label prefab: an Animator, a Text, and the children that the scripts' GetChild paths read.</summary>
	static GameObject Prefab(GameObject go)
	{
		if (go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
		if (go.GetComponent<Graphic>() == null) go.AddComponent(go.name.Contains("Avatar") || go.name.Contains("Frame") ? typeof(Image) : typeof(Text));
		if (go.transform.childCount > 0) return go;
		for (int i = 0; i < 2; i++)
		{
			var child = new GameObject("c" + i, typeof(Text));
			child.transform.SetParent(go.transform);
			for (int j = 0; j < 6 && i == 1; j++)
			{
				var g = new GameObject("c" + j, typeof(Text));
				g.transform.SetParent(child.transform);
				new GameObject("c0", typeof(Text)).transform.SetParent(g.transform);
			}
		}
		return go;
	}

	static void Dress(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GameObject) && f.GetValue(c) is GameObject g && g != null) Prefab(g);
	}

	[Fact]
	public void MenuShowsTheTablesBetsAndLocksFromTheBackend()
	{
		OpenMenu();
		Assert.Single(Sent("GET_META_DATA"));
		Assert.Equal(new[] { 1, 2, 3 }, uc.roomClass.Select(r => r.roomId));
		Assert.Equal("10", menu.table1.MinBet.text);
		Assert.Equal("- 1 K", menu.table2.MaxBet.text);
		Assert.False(menu.table1.LockScreen.activeSelf);
		Assert.True(menu.table2.LockScreen.activeSelf);
		Assert.Equal("Unlock at Lvl 10", menu.table3.UnlockText.text);
		Assert.Equal("5 K", menu.table3.LockPrice.GetComponent<Text>().text);
		Assert.Equal("Ann L.", menu.nameText.text);
		NoException();
	}

	[Fact]
	public void AFailedPlayerInfoIsAskedAgainAndAMatchmakingErrorIsLogged()
	{
		Func<string, GSData, GSData> backend = GSServerStandIn.Handler;
		int failures = 0;
		GSServerStandIn.Handler = (t, d) => d.GetString("eventKey") == "GET_PLAYER_INFO" && failures++ == 0
			? GSServerStandIn.Data("{'error':{'error':'busy'}}") : t == "MatchmakingRequest" ? GSServerStandIn.Data("{'error':{'match':'NOTAUTH'}}") : backend(t, d);
		OpenMenu();
		EngineHost.Run(60);
		Assert.Equal(2, failures);
		Assert.Equal("Ann L.", menu.nameText.text);
		Assert.Single(Sent("GET_META_DATA"));

		uc.isFirstGame = true;
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		EngineHost.Run(5);
		Assert.True(Logged("GSM| MatchMaking Error"));
	}

	[Fact]
	public void CreateRoomSetsTheBetAndScoreAndMatchmakingIsSentAndCancelled()
	{
		OpenMenu();
		uc.isFirstGame = true; // a returning player (saved state) gets real matchmaking
		menu.OpenCrateRoom(0);
		Assert.True(menu.createRoom.activeSelf);
		Assert.Equal(50, uc.bet);
		Assert.Equal(100f, menu.createRoomItem.BetSlider.maxValue);
		Assert.Equal("5%", menu.createRoomItem.JackpotText.text);
		menu.CreateRoomButton(12);
		menu.CreateRoomButton(22);
		menu.createRoomItem.BetSlider.value = 37;
		menu.CreateRoomButton(30);
		Assert.Equal(30, uc.bet);
		Assert.Equal("Gin", uc.gameType);

		menu.OnFindMatchButton();
		EngineHost.Run(5);
		GSData search = Assert.Single(Sent("search"));
		Assert.Equal("1_100", search.GetString("matchGroup"));
		Assert.Contains("\"participantData\":{\"bet\":30", search.JSON);
		Assert.Equal("CANCEL", menu.createRoomItem.CancelButtonText.text);
		Assert.False(menu.toBeDeactivated[0].activeSelf);

		menu.CloseCreateRoom();
		EngineHost.Run(5);
		Assert.Equal("1_100", Assert.Single(Sent("cancel")).GetString("matchGroup"));
		Assert.Single(Sent("MATCH_CANCEL"));
		Assert.True(menu.toBeDeactivated[0].activeSelf);
		menu.CloseCreateRoom();
		Assert.StartsWith("CreateRoomClose", menu.canvas.GetComponent<Animator>().played.Last());
		NoException();
	}

	[Fact]
	public void ANewPlayerIsMatchedWithTheBackendsBotAndTheTableOpens()
	{
		OpenMenu();
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		EngineHost.Run(30);
		Assert.Empty(Sent("search"));
		Assert.Contains("CreateGame", Assert.Single(Sent("SINGLE_PLAYER_REQUEST_2")).GetString("requestAction"));
		Message("SINGLE_PLAYER_FOUND", "{'singlePlayerInfo':{'bet':50,'player':{'playerId':'p1','gold':800},'bot':{'displayName':'Bot','level':4,'avatarId':'avatar_2'}}}");
		Assert.Equal("Bot", menu.createRoomItem.OppoName.text);
		Assert.True(Logged("Handheld.Vibrate"));
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3, 200));
	}

	[Fact]
	public void NotEnoughGoldStopsTheSearchAndTheTableUnlock()
	{
		OpenMenu();
		menu.OpenCrateRoom(2);
		Assert.Equal(5000, uc.bet);
		menu.OnFindMatchButton();
		Assert.True(menu.noMoneyPopUp.activeSelf);
		menu.noMoneyPopUp.SetActive(false);
		menu.UnlockTableButtonPressed(2);
		Assert.True(menu.noMoneyPopUp.activeSelf);
		EngineHost.Run(30);
		Assert.Empty(Sent("SINGLE_PLAYER_REQUEST_2"));
		Assert.Empty(Sent("search"));
		Assert.Equal(1, menu.openUnlockRoomAfterPurchase);
	}

	[Fact]
	public void TheTableScrollFocusesATableThenOpensItsRoomOrItsUnlock()
	{
		OpenMenu();
		TableItem[] tables = { Item<TableItem>("playNow"), menu.table1, menu.table2, menu.table3, Item<TableItem>("social") };
		foreach (TableItem t in tables)
		{
			// each table's own Spine object, with the animation the focus plays first
			t.Anim = new GameObject("anim", typeof(SkeletonGraphic)).AddComponent<SpineObject>();
			t.Anim.GetComponent<SkeletonGraphic>().SkeletonData.Animations.Add(new Spine.Animation("animation_01", 1f));
		}
		tables[0].LockScreen.SetActive(false);
		var content = new GameObject("content", typeof(RectTransform));
		foreach (TableItem t in tables)
		{
			var slot = new GameObject("slot", typeof(RectTransform));
			slot.transform.SetParent(content.transform);
			t.Anim.transform.SetParent(slot.transform); // a slot's first child is its table's Spine graphic
		}
		var scrollObject = new GameObject("scroll");
		scrollObject.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
		var scroll = scrollObject.AddComponent<QUAREVAN.UI.UI_InfiniteScroll>();
		scroll.TableItems = tables;
		scroll.MainMenuController = menu;
		scroll.Effects = new GameObject("effects");
		EngineHost.Run(2);

		scroll.TableButtonPressed(1);
		Assert.Equal(1, scroll._currentScreen);
		Assert.Equal("animation_01", Current(tables[1]));
		Assert.Equal("animation_04", Current(tables[0]));
		Assert.True(scroll.Effects.activeSelf);
		scroll.TableButtonPressed(1);
		Assert.True(menu.createRoom.activeSelf);
		Assert.Equal(50, uc.bet);

		scroll.UnlockTableButtonPressed(2);
		Assert.Equal("animation_04", Current(tables[2]));
		Assert.False(scroll.Effects.activeSelf);
		menu.noMoneyPopUp.SetActive(false);
		scroll.UnlockTableButtonPressed(2);
		Assert.True(menu.noMoneyPopUp.activeSelf); // room 2 costs 1000, the player has 800
		NoException();
	}

	static string Current(TableItem t) => t.Anim.GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name;

	[Fact]
	public void ALockedTableIsUnlockedForGold()
	{
		answers["UNLOCK_ROOM"] = "{'result':true}";
		OpenMenu();
		uc.playerProfileClass.gold = 1500;
		menu.UnlockTableButtonPressed(1);
		Assert.Equal("Are you sure to unlock this table for 1 K gold?", menu.unlockTablePopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text);
		menu.UnlockTableConfirm(0);
		EngineHost.Run(5);
		Assert.Equal("2", Assert.Single(Sent("UNLOCK_ROOM")).GetString("roomId"));
		Assert.Equal(500, uc.playerProfileClass.gold);
		Assert.False(menu.table2.LockScreen.activeSelf);
	}

	[Fact]
	public void TheDailyBonusShowsTheDaysAndIsCollected()
	{
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 300));
		// sent by the backend after login, while the login scene is up
		Message("DAILY_BONUS", "{'dayCount':3,'dayBonus':100,'levelBonus':50,'likeBonus':20,'friendBonus':30}");
		OpenMenuFromLogin();
		Assert.True(menu.dailyBonus.activeSelf);
		Assert.True(menu.dailyBonusDays[1].Completed.activeSelf);
		Assert.True(menu.dailyBonusDays[2].Selected.activeSelf);
		Assert.False(menu.dailyBonusDays[3].Completed.activeSelf);
		Assert.Equal("150", menu.dailBonusGoldText.text);
		Assert.Equal("CONNECT WITH FB &\nGET MORE BONUSES", menu.dailyBonusShareText.text);

		menu.CollectButtonPressed();
		EngineHost.Run(5);
		Assert.Null(Assert.Single(Sent("COLLECT_DAILY_BONUS")).GetString("extraBonusName"));
		Assert.Equal(950, uc.playerProfileClass.gold);
		Assert.False(menu.dailyBonus.activeSelf);
	}

	[Fact]
	public void NoDailyBonusTodayKeepsThePanelHidden()
	{
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 300));
		Message("DAILY_BONUS", "{'dayCount':0}");
		OpenMenuFromLogin();
		Assert.False(menu.dailyBonus.activeSelf);
		Assert.True(uc.giftTaken);
	}

	[Fact]
	public void TheSideMenuSelectsOneTabAndGoesBackToTheFirst()
	{
		var side = new GameObject("SideMenu").AddComponent<SideMenu>();
		side.Items = Enumerable.Range(0, 3).Select(i => Item<SideMenuItem>("tab" + i)).ToList();
		side.Items.ForEach(i => i.transform.SetParent(side.transform));
		side.SelectItem(2);
		Assert.True(side.Items[2].Selected.activeSelf);
		Assert.False(side.Items[2].NotSelected.activeSelf);
		Assert.False(side.Items[0].Selected.activeSelf);
		Assert.Equal(2, side.Items[2].transform.GetSiblingIndex());
		side.gameObject.SetActive(false);
		Assert.True(side.Items[0].Selected.activeSelf);
		Assert.True(side.Items[2].NotSelected.activeSelf);
	}

	[Fact]
	public void SettingsTogglesFlipTheSettingsAndAreSavedOnBack()
	{
		OpenMenu();
		menu.OpenSettingsMenu();
		Assert.True(menu.allSettings[0].GetComponent<Animator>().bools["isOpen"]);
		menu.SettingsMenuOpenClose(0);
		menu.SettingsMenuOpenClose(1);
		menu.SettingsMenuOpenClose(8);
		Assert.False(uc.settingsClass.sounds);
		Assert.False(menu.allSettings[0].GetComponent<Animator>().bools["isOpen"]);
		Assert.Equal(40, Application.targetFrameRate);
		Assert.False(uc.settingsClass.vibration);
		menu.SettingsMenuBackButtonPressed();
		EngineHost.Run(5);
		GSData save = Assert.Single(Sent("USER_PREFERENCES"));
		Assert.Contains("\"batterySaver\":true", save.GetString("preferences"));
		Assert.False(menu.settingsMenu.activeSelf);
	}

	[Fact]
	public void FeedbackNeedsABodyAndShowsTheBackendsWait()
	{
		answers["SEND_USER_FEEDBACK"] = "{'result':'CANNOT_SEND_FREQUENTLY','sendInMillis':61000}";
		OpenMenu();
		menu.OpenHelp();
		EngineHost.Run(3);
		Assert.True(menu.helpMenu.activeSelf);
		Text popUpText = menu.feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>();
		menu.HelpConfirmButtonPressed();
		Assert.Equal("Please fill body part before sending your feedback", popUpText.text);
		menu.bugBodyText.text = "cards vanish ";
		menu.HelpConfirmButtonPressed();
		EngineHost.Run(5);
		Assert.Equal("cards vanish", Assert.Single(Sent("SEND_USER_FEEDBACK")).GetString("message"));
		Assert.Equal("You cannot send feedback this frequent.\n Try in 02 minutes", popUpText.text);
		Assert.False(menu.smallLoading.activeSelf);
	}

	[Fact]
	public void RewardedVideoLoadsNoAdSoThePressOnlyAsksForOne()
	{
		OpenMenu();
		menu.WatchEarnError.SetActive(false);
		menu.WatchEarnButton.interactable = false; // as the prefab holds it until an ad loads
		menu.WatchEarnButtonPressed();
		EngineHost.Run(10);
		Assert.True(Logged("Ad is not loaded yet"));
		Assert.False(menu.WatchEarnButton.interactable);
		Assert.True(menu.requestLockCount > 3); // each failed load asks again, up to four loads
		Assert.Null(GameObject.Find("AdLoadAnswer"));
		Assert.Empty(Sent("BONUS_REQUEST"));
		Assert.False(menu.WatchEarnError.activeSelf);
		Assert.Equal(800, uc.playerProfileClass.gold);
	}

	[Fact]
	public void RewardedVideoWithNoneLeftTellsTheWait()
	{
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'remainingVideo':5", "'remainingVideo':0");
		OpenMenu();
		menu.WatchEarnError.SetActive(false);
		menu.WatchEarnButtonPressed();
		Assert.True(menu.WatchEarnError.activeSelf);
		Assert.EndsWith("Plase wait 1 Hours and 30 Minutes to watch another", menu.WatchEarnError.transform.GetChild(1).GetChild(2).GetComponent<Text>().text);
		Assert.False(Logged("Ad is not loaded yet"));
	}

	[Fact]
	public void SoundsPlayOnlyWhileTheSoundsSettingIsOnAndVibrationFollowsItsSetting()
	{
		OpenMenu();
		var sound = UnityEngine.Object.FindObjectOfType<SoundManager>();
		sound.Play(audioSources.click);
		sound.Play(audioSources.gold);
		Assert.Equal(1, sound.click.playCount);
		Assert.Equal(1, sound.gold.playCount);
		Assert.Equal(0, sound.draw.playCount);

		menu.OpenSettingsMenu();
		menu.SettingsMenuOpenClose(0);
		menu.SettingsMenuOpenClose(8);
		sound.Play(audioSources.click);
		Assert.Equal(1, sound.click.playCount);

		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		EngineHost.Run(30);
		Message("SINGLE_PLAYER_FOUND", "{'singlePlayerInfo':{'player':{'gold':800},'bot':{'displayName':'Bot'}}}");
		Assert.Equal("Bot", menu.createRoomItem.OppoName.text);
		Assert.False(Logged("Handheld.Vibrate"));
	}
}
