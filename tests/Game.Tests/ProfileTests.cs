/*
 * Drives the profile screen through the main menu against the scripted backend. FramesPage
 * rewrites the metadata and buy answers, reaches the menu, opens the profile and switches to its
 * frames page. Each test then taps frame slots or pop-up buttons and checks the texts, the gold,
 * the equipped frame and the requests sent. EngineHost.Run advances game frames between a tap and
 * its check, so backend answers and animations land before the asserts. The animator-event tests
 * call the event methods directly and run a few frames so the played states are recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 11: the profile screen shows the statistics and sells and equips items for gold; its animator events.</summary>
public class ProfileTests : GameTest
{
	MainMenuController menu;
	ProfileMenuController profile;

	/// <summary>The menu of a level 3 player with 800 gold and frame_1, the catalogue's frames on the profile's frames page.</summary>
	void FramesPage()
	{
		// The catalogue replaces the empty items list with four frames: frame_1 at level 1 for
		// free, frame_2 at level 3 for 500, frame_3 at level 10 for 100, and frame_4 at level 1
		// for 9000. For a level 3 player with 800 gold, that gives one owned slot, one buyable
		// slot, one level-locked slot and one unaffordable slot.
		answers["GET_META_DATA"] = answers["GET_META_DATA"].Replace("'items':[]", "'items':[{'itemId':'frame_1','type':1,'levelUnlock':1,'price':0},"
			+ "{'itemId':'frame_2','type':1,'levelUnlock':3,'price':500},{'itemId':'frame_3','type':1,'levelUnlock':10,'price':100},"
			+ "{'itemId':'frame_4','type':1,'levelUnlock':1,'price':9000}]");
		// The buy answer already carries 300 gold (800 minus 500) and an inventory holding both
		// frames. Its frameId stays frame_1, so the later frame_2 check depends on the game
		// equipping what it bought.
		answers["BUY_ITEM"] = "{'scriptData':{'result':'success','profile':{'playerId':'p1','level':3,'gold':300,'frameId':'frame_1'},"
			+ "'inventory':{'items':[{'itemId':'frame_1','type':1},{'itemId':'frame_2','type':1}],'rooms':[]}}}";
		PlayerBackend();
		menu = ToMenu();
		profile = menu.GetComponent<ProfileMenuController>();
		menu.OpenProfileMenu();
		// The 30 frames let the profile's data arrive before button 2 picks the frames page.
		EngineHost.Run(30);
		profile.ProfileMenuButtonPressed(2);
	}

	[Fact]
	public void TheProfileShowsTheStatisticsAndBuysAndEquipsAFrame()
	{
		FramesPage();
		// These figures come from the answers that PlayerBackend sets up; FramesPage leaves them
		// unchanged.
		Assert.Equal("10", menu.profileSettingsGamesPlayedText.text);
		Assert.Equal("70 %", menu.profileSettingsWinsText.text);

		Assert.Equal("IN USE", profile.Frames[0].StatusText.text);
		profile.Frames[1].Button.onClick.Invoke();
		// The 500 is frame_2's catalogue price, and the message sits at child 1/2 of the pop-up,
		// the same place PopUpText reads.
		Assert.Equal("Do you want to buy this item to 500 gold", menu.unlockItemPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text);
		Assert.Contains("PopUpCome", menu.unlockItemPopUp.Played());
		profile.ProfileMenuUnlockYesPressed();
		EngineHost.Run(30);

		// Requests counts the recorded requests that contain the text, so exactly one purchase of
		// frame_2 went out.
		Assert.Equal(1, Requests("\"eventKey\":\"BUY_ITEM\",\"itemId\":\"frame_2\""));
		Assert.Equal(300, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal("frame_2", UltimateController.Instance.playerProfileClass.frameId);
		Assert.Equal("IN USE", profile.Frames[1].StatusText.text);
		Assert.Equal("USE", profile.Frames[0].StatusText.text);
		Assert.Equal("300", profile.profileMenuBalance.text);

		// the bought frame now equips instead of buying again; the first one too
		profile.Frames[0].Button.onClick.Invoke();
		Assert.Equal("frame_1", UltimateController.Instance.playerProfileClass.frameId);
		// The count is still one BUY_ITEM, so equipping an owned frame sends no purchase.
		Assert.Equal(1, Requests("BUY_ITEM"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AFrameAboveThePlayersLevelIsLockedAndTheSlotsPastTheCatalogueToo()
	{
		FramesPage();
		// frame_3 needs level 10 and the player is level 3, so its button is disabled and the tap
		// below must open neither pop-up.
		Assert.False(profile.Frames[2].Button.enabled);
		Assert.True(profile.Frames[2].LevelLock.activeSelf);
		Assert.Equal("Unlocks at Level 10", profile.Frames[2].LevelUnlockText.text);
		profile.Frames[2].Button.onClick.Invoke();
		Assert.Empty(menu.unlockItemPopUp.Played());
		Assert.Empty(menu.noMoneyPopUp.Played());
		// Slot 4 lies past the four catalogue items, so it shows the plain Lock rather than a
		// level lock.
		Assert.False(profile.Frames[4].Button.enabled);
		Assert.True(profile.Frames[4].Lock.activeSelf);
		// a frame within the player's level that he lacks shows its price, with no lock
		Assert.Equal("9 K", profile.Frames[3].GoldText.text);
		Assert.False(profile.Frames[3].Lock.activeSelf || profile.Frames[3].LevelLock.activeSelf);
	}

	[Fact]
	public void ASlotTappedAfterItsPageOpenedAgainAsksOnce()
	{
		FramesPage();
		// Switching to page 1 and back rebuilds the frames page, and a single PopUpCome shows the
		// tap is handled once, not once per opening.
		profile.ProfileMenuButtonPressed(1);
		profile.ProfileMenuButtonPressed(2);
		profile.Frames[1].Button.onClick.Invoke();
		Assert.Equal(new[] { "PopUpCome" }, menu.unlockItemPopUp.Played());
	}

	[Fact]
	public void NotEnoughGoldIsRefusedByTheGameAndByTheBackend()
	{
		FramesPage();
		// frame_4 costs 9000 against 800 gold, so the game shows the no-money pop-up itself,
		// before any purchase.
		profile.Frames[3].Button.onClick.Invoke();
		Assert.Contains("PopUpCome", menu.noMoneyPopUp.Played());
		Assert.Empty(menu.unlockItemPopUp.Played());

		// Here the backend refuses an affordable frame with result 'gold'. The game must show the
		// same pop-up and keep 800 gold and frame_1.
		answers["BUY_ITEM"] = "{'scriptData':{'result':'gold'}}";
		// Clearing the recorded states makes the next Contains prove a fresh PopUpCome.
		menu.noMoneyPopUp.Played().Clear();
		profile.Frames[1].Button.onClick.Invoke();
		profile.ProfileMenuUnlockYesPressed();
		EngineHost.Run(30);
		Assert.Contains("PopUpCome", menu.noMoneyPopUp.Played());
		Assert.Equal(800, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal("frame_1", UltimateController.Instance.playerProfileClass.frameId);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void TheProfilesAvatarEventPlaysTheTitleEffect()
	{
		PlayerBackend();
		AnimatorEventOnProfile events = ToMenu().profileMenu.GetComponent<AnimatorEventOnProfile>();
		events.AvatarEffect();
		EngineHost.Run(5);
		Assert.Equal(new[] { "CreateRoomTitleEffect" }, events.titleAnim.played);
	}

	[Fact]
	public void TheOpponentsStatsPlayTheirReverseOnEverySecondEvent()
	{
		PlayerBackend();
		InGameController table = PlayNow();
		AnimatorEventOppoProfile events = table.oppoStatsBg.GetComponent<AnimatorEventOppoProfile>();
		// Opening the opponent's stats disables their background until AvtivateBgButton runs.
		table.OpoProfileButtonPressed(0);
		Assert.False(table.oppoStatsBg.interactable);

		// The first OppoStatAnim call plays nothing in reverse, and only the second plays both
		// reverse parts.
		events.OppoStatAnim();
		EngineHost.Run(2);
		Assert.Empty(events.oppoStatAnimPart1Reverse.played);
		events.OppoStatAnim();
		events.AvtivateBgButton();
		EngineHost.Run(2);
		Assert.Equal(new[] { "OppoStatAnimPart1Reverse" }, events.oppoStatAnimPart1Reverse.played);
		Assert.Equal(new[] { "OppoStatAnimPart2Reverse" }, events.oppoStatAnimPart2Reverse.played);
		Assert.True(table.oppoStatsBg.interactable);
	}
}
