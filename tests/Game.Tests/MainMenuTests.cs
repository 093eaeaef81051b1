/*
 * Drives the main menu scene through the engine host and checks its UI, the UltimateController
 * values and the recorded backend requests. Each test sets its backend answers before it reaches
 * the menu, because the menu reads them while it loads. These setters are the answers table,
 * Failing, PushWithTheLogin and RewardBasedVideoAd.StandInFill. The test then presses menu
 * buttons, advances frames with EngineHost.Run or RunUntil, and asserts what changed. Menu and
 * ReturningPlayer are the two ways in. ReturningPlayer clears the request list, so later counts
 * only see what the menu sends after a finished game.
 */
using System.Linq;
using GoogleMobileAds.Api;
using QUAREVAN.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Main menu (scene 2): tables, create room, matchmaking, daily bonus, side menu, settings, help; rewarded video; sounds.</summary>
public class MainMenuTests : StartFixture
{
	/// <summary>
	/// Expression-bodied, so every use reads the current singleton, including after a scene load
	/// has replaced it.
	/// </summary>
	static UltimateController uc => UltimateController.Instance;

	/// <summary>
	/// Installs the default player backend only when no handler is set yet, so a handler that the
	/// test installed earlier is kept.
	/// </summary>
	MainMenuController Menu()
	{
		if (GameSparks.Core.GSServerStandIn.Handler == null) PlayerBackend();
		return ToMenu();
	}

	/// <summary>A player who has played a game: Play now, then the table's exit back to the menu.</summary>
	MainMenuController ReturningPlayer()
	{
		PlayerBackend();
		// Plays a game from Play now and confirms the table's exit, which makes the next scene
		// load the menu of a player who has already played.
		PlayNow().ExitConfirmButtonPressed();
		// Waits until scene 2 is active, failing the test if the wait of 60 runs out.
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		EngineHost.Run(30);
		// Cleared under the lock that guards the shared request list, so the test's request counts
		// start from the return to the menu.
		lock (requests) requests.Clear();
		// Looked up again because the scene load has replaced the earlier menu object.
		return Object.FindObjectOfType<MainMenuController>();
	}

	[Fact]
	public void AFailedPlayerInfoIsAskedAgain()
	{
		// Only the first GET_PLAYER_INFO fails. The asserts then expect exactly one retry of it
		// and a single GET_META_DATA, so only the failed call is repeated.
		Failing("GET_PLAYER_INFO", 1, "{'error':'busy'}");
		MainMenuController menu = Menu();
		EngineHost.Run(60);
		Assert.Equal(2, Requests("GET_PLAYER_INFO"));
		Assert.Equal(1, Requests("GET_META_DATA"));
		Assert.Equal("Ann L.", menu.nameText.text);
		Assert.False(menu.GetComponent<InboxController>().inboxMenu.activeSelf);   // the retry is the first load's, not the inbox button's
	}

	[Fact]
	public void AReturningPlayersRoomSetsTheBetAndScoreAndMatchmakingIsSentCancelledOrRefused()
	{
		MainMenuController menu = ReturningPlayer();
		// Table 0 gives a bet of 50, a slider maximum of 100 and a jackpot text of 5%.
		menu.OpenCrateRoom(0);
		Assert.True(menu.createRoom.activeSelf);
		Assert.Equal(50, uc.bet);
		Assert.Equal(100f, menu.createRoomItem.BetSlider.maxValue);
		Assert.Equal("5%", menu.createRoomItem.JackpotText.text);
		// Three presses with a slider change before the last. The bet ends at 30, the value of the
		// last press, and not the slider's 37.
		menu.CreateRoomButton(12);
		menu.CreateRoomButton(22);
		menu.createRoomItem.BetSlider.value = 37;
		menu.CreateRoomButton(30);
		Assert.Equal(30, uc.bet);
		Assert.Equal("Gin", uc.gameType);

		// The search sends the room's match group "1_100" together with the chosen bet of 30. The
		// button's text becomes CANCEL and the objects in toBeDeactivated are hidden while the
		// search runs.
		menu.OnFindMatchButton();
		EngineHost.Run(5);
		string search = Assert.Single(requests, r => r.StartsWith("MatchmakingRequest"));
		Assert.Contains("\"matchGroup\":\"1_100\"", search);
		Assert.Contains("\"participantData\":{\"bet\":30", search);
		Assert.Equal("CANCEL", menu.createRoomItem.CancelButtonText.text);
		Assert.False(menu.toBeDeactivated[0].activeSelf);

		// The first close during a search only cancels it. It sends a cancel in the same match
		// group plus a MATCH_CANCEL, and restores the hidden objects. The second close shuts the
		// panel, and the canvas then plays a CreateRoomClose animation.
		menu.CloseCreateRoom();
		EngineHost.Run(5);
		Assert.Contains("\"matchGroup\":\"1_100\"", Assert.Single(requests, r => r.StartsWith("MatchmakingRequest") && r.Contains("cancel")));
		Assert.Equal(1, Requests("MATCH_CANCEL"));
		Assert.True(menu.toBeDeactivated[0].activeSelf);
		menu.CloseCreateRoom();
		Assert.StartsWith("CreateRoomClose", menu.canvas.GetComponent<Animator>().played.Last());

		// A matchmaking error answer must be logged as a matchmaking error and must not throw.
		answers["MatchmakingRequest"] = "{'error':{'match':'NOTAUTH'}}";
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		EngineHost.Run(5);
		Assert.True(Logged("GSM| MatchMaking Error"));
		Assert.False(ExceptionLogged());
	}

	/// <summary>Job 4 with job 17: the table's sounds play and the match found vibrates only while their settings are on.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ANewPlayerIsMatchedWithTheBackendsBotWithSoundAndVibrationAsSet(bool off)
	{
		MainMenuController menu = Menu();
		// Settings toggles 0 and 8 turn off what this test checks: the table's sounds and the
		// vibration on a match found.
		if (off)
		{
			menu.OpenSettingsMenu();
			menu.SettingsMenuOpenClose(0);
			menu.SettingsMenuOpenClose(8);
		}
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		// A new player's search goes straight to a CreateGame against "Bot", so no plain
		// matchmaking request may be sent.
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && uc.myCards.Count == 10, 300));
		Assert.DoesNotContain(requests, r => r.StartsWith("MatchmakingRequest") && !r.Contains("cancel"));
		Assert.Equal(1, Requests("CreateGame"));
		Assert.Equal("Bot", menu.createRoomItem.OppoName.text);
		Assert.Equal(!off, Logged("Handheld.Vibrate"));
		var sound = Object.FindObjectOfType<SoundManager>();
		Object.FindObjectOfType<InGameController>().SortButtonPressed();
		Assert.Equal(off ? 0 : 1, sound.distribute.playCount);   // the deal
		Assert.Equal(off ? 0 : 1, sound.click.playCount);   // the sort button
		Assert.Equal(0, sound.gold.playCount);
	}

	[Fact]
	public void NotEnoughGoldStopsTheSearchAndTheTableUnlock()
	{
		// Table 2 costs 5000, more than the default player's 800 gold. Both the search and the
		// unlock therefore stop at the no-money pop-up and send nothing.
		MainMenuController menu = Menu();
		menu.OpenCrateRoom(2);
		Assert.Equal(5000, uc.bet);
		menu.OnFindMatchButton();
		Assert.True(menu.noMoneyPopUp.activeSelf);
		menu.NoMoneyPopUpOkayButtonPressed();
		menu.UnlockTableButtonPressed(2);
		// The second "PopUpCome" comes from the unlock press after the okay button closed the
		// first pop-up.
		Assert.Equal(new[] { "PopUpCome", "PopUpGo", "PopUpCome" }, menu.noMoneyPopUp.GetComponent<Animator>().played);
		EngineHost.Run(30);
		Assert.Equal(0, Requests("SINGLE_PLAYER_REQUEST_2"));
		Assert.Equal(0, Requests("MatchmakingRequest"));
		Assert.Equal(1, menu.openUnlockRoomAfterPurchase);
	}

	[Fact]
	public void TheTableScrollFocusesATableThenOpensItsRoomOrItsUnlock()
	{
		MainMenuController menu = Menu();
		var scroll = Object.FindObjectOfType<UI_InfiniteScroll>();
		TableItem[] tables = scroll.TableItems;
		// The first press only scrolls to table 1 and plays its focus animation. Pressing the
		// focused table again opens its room.
		scroll.TableButtonPressed(1);
		Assert.Equal(1, scroll._currentScreen);
		Assert.Equal("animation_01", Current(tables[1]));
		Assert.Equal("animation_04", Current(tables[0]));
		Assert.True(scroll.Effects.activeSelf);
		scroll.TableButtonPressed(1);
		Assert.True(menu.createRoom.activeSelf);
		Assert.Equal(50, uc.bet);

		// Pressing unlock on a table that is not in focus only plays its animation_04. No pop-up
		// or effects appear.
		scroll.UnlockTableButtonPressed(2);
		Assert.Equal("animation_04", Current(tables[2]));
		Assert.False(scroll.Effects.activeSelf);
		Assert.False(menu.noMoneyPopUp.activeSelf);
		Assert.False(ExceptionLogged());
	}

	/// <summary>
	/// Reads the animation now playing on track 0 of the table's Spine skeleton.
	/// </summary>
	static string Current(TableItem t) => t.Anim.GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name;

	[Theory]
	[InlineData(true, 500)]
	[InlineData(false, 1500)]
	public void ALockedTableIsUnlockedForGoldOnlyWhenTheBackendUnlocksIt(bool result, int gold)
	{
		// With gold raised to 1500, a true result takes the 1 K price and leaves 500 gold and the
		// table unlocked. A false result leaves the gold at 1500 and the lock screen showing.
		answers["UNLOCK_ROOM"] = "{'scriptData':{'result':" + result.ToString().ToLower() + "}}";
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'gold':800", "'gold':1500");
		MainMenuController menu = Menu();
		menu.UnlockTableButtonPressed(1);
		Assert.Equal("Are you sure to unlock this table for 1 K gold?", menu.unlockTablePopUp.PopUpText());
		menu.UnlockTableConfirm(0);
		EngineHost.Run(5);
		// Table index 1 is sent as roomId 2.
		Assert.Contains("\"roomId\":2", Assert.Single(requests, r => r.Contains("UNLOCK_ROOM")));
		Assert.Equal(gold, uc.playerProfileClass.gold);
		Assert.Equal(!result, menu.table2.LockScreen.activeSelf);
	}

	[Fact]
	public void TheDailyBonusPushedWithTheLoginShowsTheDaysAndIsCollected()
	{
		// dayCount 3 marks day index 1 completed, selects index 2 and leaves index 3 open. The
		// gold shown is dayBonus 100 plus levelBonus 50, which makes 150. Collecting it takes the
		// gold from 800 to 950.
		PushWithTheLogin("DAILY_BONUS", "{'dayCount':3,'dayBonus':100,'levelBonus':50,'likeBonus':20,'friendBonus':30}");
		MainMenuController menu = Menu();
		Assert.True(menu.dailyBonus.activeSelf);
		Assert.True(menu.dailyBonusDays[1].Completed.activeSelf);
		Assert.True(menu.dailyBonusDays[2].Selected.activeSelf);
		Assert.False(menu.dailyBonusDays[3].Completed.activeSelf);
		Assert.Equal("150", menu.dailBonusGoldText.text);
		Assert.Equal("CONNECT WITH FB &\nGET MORE BONUSES", menu.dailyBonusShareText.text);

		menu.CollectButtonPressed();
		EngineHost.Run(5);
		Assert.DoesNotContain("extraBonusName", Assert.Single(requests, r => r.Contains("COLLECT_DAILY_BONUS")));
		Assert.Equal(950, uc.playerProfileClass.gold);
		Assert.False(menu.dailyBonus.activeSelf);
	}

	[Fact]
	public void ADailyBonusAdWatchedToItsEndCollectsTheDoubledBonusOnce()
	{
		// With the Facebook connect pushed, the share button shows an ad instead of asking to
		// connect. Watching it to the end sends the collect with "Ads" as the extra bonus, and the
		// gold goes from 800 to 1200.
		PushWithTheLogin("DAILY_BONUS", "{'dayCount':3,'dayBonus':100,'levelBonus':50,'likeBonus':20,'friendBonus':30}", "FacebookConnectRequest");
		RewardBasedVideoAd.StandInFill = new Reward { Type = "gold", Amount = 200 };
		MainMenuController menu = FacebookToMenu();
		menu.ShareButtonPressed();
		EngineHost.Run(10);
		Assert.Contains("\"extraBonusName\":\"Ads\"", Assert.Single(requests, r => r.Contains("COLLECT_DAILY_BONUS")));
		Assert.Equal(1200, uc.playerProfileClass.gold);
	}

	/// <summary>The opponent leaves and the search starts again; its match's session never starts, so a bot game is asked for.</summary>
	[Fact]
	public void AfterAnOpponentLeavesTheSearchAndItsBotGameStayInTheSameRoom()
	{
		MainMenuController menu = ReturningPlayer();
		var player = GameSparks.Core.GSServerStandIn.Handler;
		int searches = 0;
		// Wraps the player backend. Only the second search without an action gets a match, pushed
		// together with START_RT_SESSION. The first search is the button's own, and the second
		// follows the MATCH_LEAVE.
		GameSparks.Core.GSServerStandIn.Handler = (type, req) =>
		{
			if (type == "MatchmakingRequest" && req.GetString("action") == null && ++searches == 2)
			{
				Push("MATCH_FOUND", "{'lobbyInfo':{'matchId':'m1','participants':[{'playerId':'bob','peerId':2},{'playerId':'p1','peerId':1}]}}");
				Push("START_RT_SESSION");
			}
			return player(type, req);
		};
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();
		Push("MATCH_LEAVE");
		EngineHost.Run((int)(11 / EngineHost.FrameStep));   // the search again 2.3 s later, its session's wait of 8 s
		Assert.Equal(2, searches);
		// The roomId is asserted with escaped quotes because it travels as a JSON string inside
		// the request.
		Assert.Contains("\\\"roomId\\\":1,", Assert.Single(requests, r => r.Contains("SINGLE_PLAYER_REQUEST_2")));
	}

	[Fact]
	public void NoDailyBonusTodayKeepsThePanelHidden()
	{
		// A day count of 0 keeps the panel hidden but still marks the gift as taken.
		PushWithTheLogin("DAILY_BONUS", "{'dayCount':0}");
		Assert.False(Menu().dailyBonus.activeSelf);
		Assert.True(uc.giftTaken);
	}

	[Fact]
	public void PlayWithFriendsSelectsTheFriendsTabAndATabPressSelectsItsOwn()
	{
		MainMenuController menu = Menu();
		menu.SocialBonusButtonPressed();
		EngineHost.Run(10);
		var side = Object.FindObjectOfType<SideMenu>();   // the social menu's tabs, shown with it
		// Only the fourth tab, index 3, is selected when the menu opens from the social bonus
		// button.
		Assert.Equal(new[] { false, false, false, true }, side.Items.Select(i => i.Selected.activeSelf));
		Assert.False(side.Items[3].NotSelected.activeSelf);
		side.SelectItem(1);
		Assert.True(side.Items[1].Selected.activeSelf);
		Assert.False(side.Items[3].Selected.activeSelf);
		Assert.True(side.Items[3].NotSelected.activeSelf);
		// The tab just selected is moved to sibling index 3.
		Assert.Equal(3, side.Items[1].transform.GetSiblingIndex());
		Object.FindObjectOfType<SocialController>().SocialMenuBackButtonPressed();
		Assert.True(side.Items[0].Selected.activeSelf);   // closing the menu goes back to the first tab
		Assert.False(side.Items[1].Selected.activeSelf);
	}

	[Fact]
	public void SettingsTogglesFlipTheSettingsAndAreSavedOnBack()
	{
		MainMenuController menu = Menu();
		menu.OpenSettingsMenu();
		Assert.True(menu.allSettings[0].GetComponent<Animator>().bools["isOpen"]);
		// Toggles 0, 1 and 8 turn off the sounds, set the frame rate to 40 and turn off the
		// vibration. The settings are only sent, as USER_PREFERENCES, when the back button is
		// pressed.
		menu.SettingsMenuOpenClose(0);
		menu.SettingsMenuOpenClose(1);
		menu.SettingsMenuOpenClose(8);
		Assert.False(uc.settingsClass.sounds);
		Assert.False(menu.allSettings[0].GetComponent<Animator>().bools["isOpen"]);
		Assert.Equal(40, Application.targetFrameRate);
		Assert.False(uc.settingsClass.vibration);
		menu.SettingsMenuBackButtonPressed();
		EngineHost.Run(5);
		Assert.Contains("\\\"batterySaver\\\":true", Assert.Single(requests, r => r.Contains("USER_PREFERENCES")));
		Assert.False(menu.settingsMenu.activeSelf);
	}

	[Fact]
	public void FeedbackNeedsABodyAndShowsTheBackendsWait()
	{
		// A wait of 61000 ms is shown as "02 minutes", so any part of a minute is counted as a
		// whole minute.
		answers["SEND_USER_FEEDBACK"] = "{'scriptData':{'result':'CANNOT_SEND_FREQUENTLY','sendInMillis':61000}}";
		MainMenuController menu = Menu();
		menu.OpenHelp();
		EngineHost.Run(3);
		Assert.True(menu.helpMenu.activeSelf);
		menu.HelpConfirmButtonPressed();
		Assert.Equal("Please fill body part before sending your feedback", menu.feedBackPopUp.PopUpText());
		// The trailing space is trimmed from the message before it is sent.
		menu.bugBodyText.text = "cards vanish ";
		menu.HelpConfirmButtonPressed();
		EngineHost.Run(5);
		Assert.Contains("\"message\":\"cards vanish\"", Assert.Single(requests, r => r.Contains("SEND_USER_FEEDBACK")));
		Assert.Equal("You cannot send feedback this frequent.\n Try in 02 minutes", menu.feedBackPopUp.PopUpText());
		Assert.False(menu.smallLoading.activeSelf);
	}

	/// <summary>Job 13: an ad that fills is shown, the backend gives the bonus for it, and its pop-up's collect takes the new gold.</summary>
	[Fact]
	public void AWatchedVideoIsRewardedByTheBackendAndItsGoldCollected()
	{
		// The ad fills with a reward. The backend's answer gives a bonus of 200 and newGold 1000.
		RewardBasedVideoAd.StandInFill = new Reward { Type = "gold", Amount = 200 };
		answers["BONUS_REQUEST"] = "{'scriptData':{'result':{'bonus':200,'newGold':1000,'remainingVideo':4}}}";
		MainMenuController menu = Menu();
		Assert.True(menu.WatchEarnButton.interactable);
		menu.WatchEarnButtonPressed();
		EngineHost.Run(5);
		Assert.Contains("rewardedVideo", Assert.Single(requests, r => r.Contains("BONUS_REQUEST")));
		Assert.True(menu.GoldPopUp.activeSelf);
		Assert.Equal("You have received\n<size=55><color=#F8CF22>200</color></size> gold", menu.GoldPopUp.PopUpText(3));
		// The gold stays at 800 while the pop-up is open. It only takes the backend's newGold of
		// 1000 once the collect is pressed, and it is then shown as "1 K".
		Assert.Equal(800, uc.playerProfileClass.gold);

		menu.CollectRewardedAd();
		EngineHost.Step();
		Assert.Equal(1000, uc.playerProfileClass.gold);
		Assert.Equal("1 K", menu.gold.text);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void RewardedVideoLoadsNoAdSoThePressOnlyAsksForOne()
	{
		// No fill is set here, so every ad load fails and the press only triggers further loads.
		// It sends no BONUS_REQUEST and shows no error.
		MainMenuController menu = Menu();
		menu.WatchEarnButtonPressed();
		EngineHost.Run(10);
		Assert.True(Logged("Ad is not loaded yet"));
		Assert.True(menu.requestLockCount > 3); // each failed load asks again, up to four loads
		Assert.Equal(0, Requests("BONUS_REQUEST"));
		Assert.False(menu.WatchEarnError.activeSelf);
		Assert.Equal(800, uc.playerProfileClass.gold);
	}

	[Fact]
	public void RewardedVideoWithNoneLeftTellsTheWait()
	{
		// With no videos left, the press shows the wait message at once and never tries to load an
		// ad.
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'remainingVideo':5", "'remainingVideo':0");
		MainMenuController menu = Menu();
		menu.WatchEarnButtonPressed();
		Assert.True(menu.WatchEarnError.activeSelf);
		Assert.EndsWith("Plase wait 1 Hours and 30 Minutes to watch another", menu.WatchEarnError.PopUpText());
		Assert.False(Logged("Ad is not loaded yet"));
	}
}
