using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 11: the profile screen shows the statistics and sells and equips items for gold.</summary>
public class ProfileTests : MenuStageTest
{
	const string Items = "{\"scriptData\":{\"rooms\":[],\"dialogs\":[],\"items\":[{\"itemId\":\"frame_1\",\"type\":1,\"levelUnlock\":1,\"price\":0},"
		+ "{\"itemId\":\"frame_2\",\"type\":1,\"levelUnlock\":5,\"price\":2000},{\"itemId\":\"frame_3\",\"type\":1,\"levelUnlock\":10,\"price\":1000},"
		+ "{\"itemId\":\"frame_4\",\"type\":1,\"levelUnlock\":1,\"price\":9000}]}}";
	string buyAnswer = "{\"scriptData\":{\"result\":\"success\",\"profile\":{\"playerId\":\"p1\",\"level\":5,\"gold\":3000,\"frameId\":\"frame_1\"},"
		+ "\"inventory\":{\"items\":[{\"itemId\":\"frame_1\",\"type\":1},{\"itemId\":\"frame_2\",\"type\":1}],\"rooms\":[]}}}";
	readonly MainMenuController menu;
	readonly ProfileMenuController profile;

	public ProfileTests()
	{
		StartManagers((type, req) =>
		{
			string key = req.GetString("eventKey");
			if (key == "GET_PLAYER_INFO" && req.GetString("infoKeys") == "statistics")
				return "{\"scriptData\":{\"statistics\":{\"gamesPlayed\":20,\"wins\":9,\"loses\":1,\"gins\":4,\"goldEarned\":45000}}}";
			if (key == "GET_PLAYER_INFO") return PlayerInfo;
			if (key == "GET_META_DATA") return Items;
			if (key == "BUY_ITEM") return buyAnswer;
			return "{\"scriptData\":{}}";
		});
		GameObject controller = LoadMenu();
		menu = controller.GetComponent<MainMenuController>();
		profile = controller.GetComponent<ProfileMenuController>();
		PopUp(menu.unlockItemPopUp);
		PopUp(menu.noMoneyPopUp);
		for (int i = 0; i < 5; i++)
		{
			ProfileMenuItem slot = new GameObject("Frame" + i).AddComponent<ProfileMenuItem>();
			EngineHost.FillInspector(slot);
			profile.Frames.Add(slot);
		}
		profile.ProfileMenuButtonPressed(2);
	}

	[Fact]
	public void TheProfileShowsTheStatisticsAndBuysAndEquipsAFrame()
	{
		menu.OpenProfileMenu();
		EngineHost.Run(30);
		Assert.Equal("20", menu.profileSettingsGamesPlayedText.text);
		Assert.Equal("90 %", menu.profileSettingsWinsText.text);
		Assert.Equal("45 K", menu.profileSettingsGoldEarnedText.text);

		Assert.Equal("IN USE", profile.Frames[0].StatusText.text);
		profile.Frames[1].Button.onClick.Invoke();
		Assert.Equal("Do you want to buy this item to 2 K gold", menu.unlockItemPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text);
		Assert.True(Played(menu.unlockItemPopUp, "PopUpCome"));
		profile.ProfileMenuUnlockYesPressed();
		EngineHost.Run(30);

		Assert.Equal(1, Requests("\"eventKey\":\"BUY_ITEM\",\"itemId\":\"frame_2\""));
		Assert.Equal(3000, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal("frame_2", UltimateController.Instance.playerProfileClass.frameId);
		Assert.Equal("IN USE", profile.Frames[1].StatusText.text);
		Assert.Equal("USE", profile.Frames[0].StatusText.text);
		Assert.Equal("3 K", profile.profileMenuBalance.text);

		// the bought frame now equips instead of buying again; the first one too
		profile.Frames[0].Button.onClick.Invoke();
		Assert.Equal("frame_1", UltimateController.Instance.playerProfileClass.frameId);
		Assert.Equal(1, Requests("BUY_ITEM"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AFrameAboveThePlayersLevelIsLockedAndTheSlotsPastTheCatalogueToo()
	{
		Assert.False(profile.Frames[2].Button.enabled);
		Assert.True(profile.Frames[2].LevelLock.activeSelf);
		Assert.Equal("Unlocks at Level 10", profile.Frames[2].LevelUnlockText.text);
		profile.Frames[2].Button.onClick.Invoke();
		Assert.Empty(menu.unlockItemPopUp.GetComponent<Animator>().played);
		Assert.Empty(menu.noMoneyPopUp.GetComponent<Animator>().played);
		Assert.False(profile.Frames[4].Button.enabled);
		Assert.True(profile.Frames[4].Lock.activeSelf);
	}

	[Fact]
	public void NotEnoughGoldIsRefusedByTheGameAndByTheBackend()
	{
		profile.Frames[3].Button.onClick.Invoke();
		Assert.True(Played(menu.noMoneyPopUp, "PopUpCome"));
		Assert.Empty(menu.unlockItemPopUp.GetComponent<Animator>().played);

		buyAnswer = "{\"scriptData\":{\"result\":\"gold\"}}";
		menu.noMoneyPopUp.GetComponent<Animator>().played.Clear();
		profile.Frames[1].Button.onClick.Invoke();
		profile.ProfileMenuUnlockYesPressed();
		EngineHost.Run(30);
		Assert.True(Played(menu.noMoneyPopUp, "PopUpCome"));
		Assert.Equal(5000, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal("frame_1", UltimateController.Instance.playerProfileClass.frameId);
		Assert.False(ExceptionLogged());
	}
}

/// <summary>The animator events of the profile pop-ups (job 11).</summary>
public class ProfileAnimatorEventTests : GameTest
{
	[Fact]
	public void TheAvatarEventPlaysTheTitleAndTheOpponentStatsReverseOnEverySecondEvent()
	{
		AnimatorEventOnProfile own = new GameObject("Profile").AddComponent<AnimatorEventOnProfile>();
		AnimatorEventOppoProfile oppo = new GameObject("OppoProfile").AddComponent<AnimatorEventOppoProfile>();
		EngineHost.FillInspector(own);
		EngineHost.FillInspector(oppo);

		own.AvatarEffect();
		oppo.OppoStatAnim();
		EngineHost.Run(5);
		Assert.Equal(new[] { "CreateRoomTitleEffect" }, own.titleAnim.played);
		Assert.Empty(oppo.oppoStatAnimPart1Reverse.played);

		oppo.OppoStatAnim();
		EngineHost.Run(1);
		Assert.Equal(new[] { "OppoStatAnimPart1Reverse" }, oppo.oppoStatAnimPart1Reverse.played);
		Assert.Equal(new[] { "OppoStatAnimPart2Reverse" }, oppo.oppoStatAnimPart2Reverse.played);
	}
}
