using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Job 16: the connection watchdog, the re-login when the backend ends the session, and request retries.</summary>
public class WatchdogTests : StartFixture
{
	/// <summary>A closed port on this machine: the probe fails at once.</summary>
	const string Closed = "http://127.0.0.1:9";

	/// <summary>Runs until the game's clock reads t seconds (the watchdog checks at 1 s, 11 s, 21 s, ... of the start).</summary>
	static void At(float t) { EngineHost.RunUntil(() => Time.time >= t, 100000); }

	/// <summary>A new player's Play now (before the 11 s check), then the connection lost.</summary>
	void AtTheTableOffline()
	{
		PlayerBackend();
		PlayNow();
		Assert.True(Time.time < 10);
		EngineHost.WebHost = Closed;
	}

	[Fact]
	public void ThreeFailedChecksInARowAtTheTableGoBackToLogin()
	{
		AtTheTableOffline();
		At(30.5f);   // 11 s and 21 s failed
		Assert.Equal(3, ActiveScene);
		At(31.5f);   // the third
		Assert.Equal(1, ActiveScene);
	}

	[Fact]
	public void OneCheckThatPassesStartsTheCountAgain()
	{
		AtTheTableOffline();
		At(20);      // 11 s failed
		EngineHost.WebHost = LocalWeb;
		At(30);      // 21 s passed
		EngineHost.WebHost = Closed;
		At(50.5f);   // 31 s and 41 s failed: two in a row
		Assert.Equal(3, ActiveScene);
		At(51.5f);   // 51 s: the third
		Assert.Equal(1, ActiveScene);
	}

	[Fact]
	public void TheLoginSceneIsNotLoadedAgainByFailedChecks()
	{
		PlayerBackend();
		FullLoginScript login = ToLogin();
		EngineHost.WebHost = Closed;
		At(45);
		Assert.Same(login, Object.FindObjectOfType<FullLoginScript>());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SessionTerminatedLogsInAgainTheWayThePlayerDid(bool facebook)
	{
		PlayerBackend();
		if (facebook) FacebookToMenu(); else ToMenu();
		GSServerStandIn.PushMessage(GSServerStandIn.Data("{'@class':'.SessionTerminatedMessage'}"));
		EngineHost.Run(5);
		Assert.Equal(facebook ? 0 : 2, Requests("DeviceAuthenticationRequest"));
		Assert.Equal(facebook ? 2 : 0, Requests("FacebookConnectRequest"));
		Assert.True(facebook ? UltimateController.Instance.isFacebookLoggedIn : UltimateController.Instance.isDeviceLoggedIn);
	}

	/// <summary>The menu's help: a feedback typed and sent (the backend's answer shows in the feedback pop-up).</summary>
	static UnityEngine.UI.Text SendFeedback(MainMenuController menu)
	{
		var text = menu.feedBackPopUp.transform.GetChild(1).GetChild(2).GetComponent<UnityEngine.UI.Text>();
		menu.OpenHelp();
		menu.bugBodyText.text = "cards vanish";
		menu.HelpConfirmButtonPressed();
		EngineHost.Run(60);
		return text;
	}

	[Fact]
	public void ANotAuthAnswerLogsInAgainAndRetries()
	{
		Failing("SEND_USER_FEEDBACK", 1, "{'authentication':'NOTAUTH'}");
		MainMenuController menu = ToMenu();
		int logins = Requests("DeviceAuthenticationRequest");
		Assert.Equal("Your feedback is successfully sent. Thank you!", SendFeedback(menu).text);
		Assert.Equal(2, Requests("SEND_USER_FEEDBACK"));
		Assert.Equal(logins + 1, Requests("DeviceAuthenticationRequest"));
	}

	[Fact]
	public void AThrottledRequestIsRetriedAtMostThreeTimes()
	{
		Failing("SEND_USER_FEEDBACK", 10, "{'error':'Throttled'}");
		Assert.Equal("An error occured while sending feedback", SendFeedback(ToMenu()).text);
		Assert.Equal(1 + 3, Requests("SEND_USER_FEEDBACK"));
	}

	[Fact]
	public void WithoutInternetARequestNeverReachesTheBackendAndTheMenuGoesBackToLogin()
	{
		PlayerBackend();
		MainMenuController menu = ToMenu();
		EngineHost.WebHost = Closed;
		SendFeedback(menu);
		Assert.Equal(1, ActiveScene);
		Assert.Equal(0, Requests("SEND_USER_FEEDBACK"));
	}
}
