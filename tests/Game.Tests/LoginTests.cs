/*
 * Runs the login scene end to end against a scripted backend. It covers a guest login through the
 * privacy pop-up into the menu scene, the test-login button, and update messages arriving with the
 * login's answer. The tests check scenes, pop-ups, requests and the data left in
 * UltimateController.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 2 and 3: the login scene's guest and Facebook buttons, the update pop-ups, and the player loaded after login.</summary>
public class LoginTests : StartFixture
{
	[Fact]
	public void AGuestReachesTheMenuWithThePlayersDataAndEachTablesRoom()
	{
		PlayerBackend();
		FullLoginScript login = ToLogin();
		Assert.False(login.connectionPopUp.activeSelf);
		login.DeviceLogin();
		// RunUntil reports whether the condition came true within the frame limit, and the scene
		// is still 1 while the privacy pop-up waits.
		Assert.True(EngineHost.RunUntil(() => login.privacyPopUp.activeSelf, 60));
		Assert.Equal(1, ActiveScene);
		login.LoadAfterPrivacy();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		// 300 more frames let the menu finish loading the player's data before it is checked.
		EngineHost.Run(300);
		Assert.False(ExceptionLogged());

		UltimateController u = UltimateController.Instance;
		Assert.Equal("p1", u.userId);
		Assert.True(u.isDeviceLogBefore);
		Assert.Equal(500, u.rateBonus);
		Assert.Equal(800, u.playerProfileClass.gold);
		Assert.True(u.settingsClass.vibration);
		Assert.Equal(7, u.statisticsClass.wins);
		Assert.Equal("Bob Ray", u.friendsClass.ingames[0].displayName);
		Assert.Equal(new[] { 1, 2, 3 }, u.roomClass.ConvertAll(r => r.roomId));

		var menu = Object.FindObjectOfType<MainMenuController>();
		Assert.Equal("Ann L.", menu.nameText.text);
		Assert.Equal(new[] { "10", "200", "2 K" }, new[] { menu.table1, menu.table2, menu.table3 }.Select(t => t.MinBet.text));
		Assert.Equal("- 1 K", menu.table2.MaxBet.text);
		Assert.False(menu.table1.LockScreen.activeSelf);
		Assert.True(menu.table2.LockScreen.activeSelf);
		Assert.Equal("Unlock at Lvl 10", menu.table3.UnlockText.text);
		Assert.Equal("5 K", menu.table3.LockPrice.GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void TheTestLoginButtonLogsInAsTheDeviceAndSearchesATestMatch()
	{
		PlayerBackend();
		FullLoginScript login = ToLogin();
		login.dummyLoginButton.GetComponent<TestLogin>().DeviceLogin();
		EngineHost.Run(10);
		Assert.Equal(1, Requests("DeviceAuthenticationRequest"));
		// Assert.Single with a filter requires exactly one matchmaking request and hands it back
		// for the matchGroup check.
		Assert.Contains("\"matchGroup\":\"0_50\"", Assert.Single(requests, r => r.StartsWith("MatchmakingRequest")));
		Assert.True(Logged("Device login successful"));
		Assert.Equal(1, ActiveScene);
	}

	/// <summary>Issue 14.4: the backend's update message comes with the login's answer; a major update holds the login for good.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnUpdatePushedWithTheLoginsAnswerHoldsTheLogin(bool required)
	{
		// The update message must be arranged before ToLogin so that it rides on the login's
		// answer.
		PushWithTheLogin("CLIENT_UPDATE", "{'updateRequired':" + (required ? "true" : "false") + ",'gameVersion':'2.0'}");
		FullLoginScript login = ToLogin();
		login.DeviceLogin();
		// Neither the privacy pop-up nor a scene change comes within 120 frames, so the update
		// holds the login.
		Assert.False(EngineHost.RunUntil(() => login.privacyPopUp.activeSelf || ActiveScene != 1, 120)); // no privacy to accept
		Assert.True(UltimateController.Instance.isDeviceLoggedIn);
		Assert.Equal(required, login.majorUpdatePopUp.activeSelf);
		Assert.Equal(!required, login.minorUpdatePopUp.activeSelf);
		Assert.False(login.loading.activeSelf);

		login.UpdateButtonPressed();
		Assert.Equal("2.0", UltimateController.Instance.currentVersion);
		Assert.True(Logged("OpenURL: market://"));
		// Only a minor update can be dismissed, and the login then goes on through the privacy
		// pop-up to scene 2.
		if (!required)
		{
			login.MinorUpdateContinue();
			Assert.True(EngineHost.RunUntil(() => login.privacyPopUp.activeSelf, 10));
			login.LoadAfterPrivacy();
			Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		}
		Assert.False(ExceptionLogged());
	}
}
