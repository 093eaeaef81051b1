/*
 * Tests the start from the splash (scene 0) to the login (1) or the menu (2). Several tests run
 * the game once, call Restart so saved settings and the Facebook flag carry over, then load scene
 * 0 and run frames until the scene changes. StartFixture.PushWithTheLogin wraps the player's
 * backend handler. A chosen script message is pushed when the login request arrives, before the
 * usual answer, which lets the update test deliver CLIENT_UPDATE during the splash's own login.
 */
using Facebook.Unity;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The start's shared fixture: a backend that pushes a message with the login's answer.</summary>
public abstract class StartFixture : GameTest
{
	/// <summary>The player's backend, pushing a script message while it answers the login request, as its login script does.</summary>
	protected void PushWithTheLogin(string action, string content, string login = "DeviceAuthenticationRequest")
	{
		// PlayerBackend must run first, because its handler is the one captured and still called
		// after the push.
		PlayerBackend();
		var player = GSServerStandIn.Handler;
		// Only the login type triggers the push, while every request, the login included, still
		// gets the player's answer.
		GSServerStandIn.Handler = (type, req) => { if (type == login) Push(action, content); return player(type, req); };
	}
}

/// <summary>Job 1: the start: splash, hint, connectivity, auto login, update and privacy pop-ups, on to login or menu.</summary>
public class StartTests : StartFixture
{
	[Fact]
	public void TheReadmesStartGoesOnToTheLoginSceneWithNoException()
	{
		EngineHost.WebHost = LocalWeb; // the start's answerer, as Main sets it
		// Program.Main runs as the program's entry does. With no backend set up here, the game
		// stays unconnected and lands on the login scene showing the connection pop-up.
		Program.Main(new[] { "600" });
		Assert.Equal(1, ActiveScene);
		Assert.True(Logged("GameSparks Not Connected..."));
		GameObject popUp = Object.FindObjectOfType<FullLoginScript>().connectionPopUp;
		Assert.True(popUp.activeSelf);
		Assert.Contains("PopUpCome", popUp.GetComponent<Animator>().played);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AReturningFacebookPlayerLogsInFromTheSplashStraightToTheMenu()
	{
		FacebookToMenu();
		Restart();
		// Restart keeps the saved previous Facebook login, and FacebookSignsIn lets the new
		// sign-in succeed.
		FacebookSignsIn();
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene != 0, 120));
		Assert.Equal(2, ActiveScene);
		// There are two connect requests: the first run's and the splash's.
		Assert.Equal(2, Requests("FacebookConnectRequest"));
		Assert.True(UltimateController.Instance.isFacebookLoggedIn);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AReturningFacebookPlayerWhoseSignInIsRefusedGoesOnToTheLoginScene()
	{
		FacebookToMenu();
		Restart();
		// Without FacebookSignsIn this sign-in is refused, even though isFacebookLogBefore already
		// reads true once the scene loads.
		EngineHost.LoadScene(0);
		Assert.True(UltimateController.Instance.isFacebookLogBefore);
		Assert.True(EngineHost.RunUntil(() => ActiveScene != 0, 120));
		Assert.True(Logged("Facebook Login Failed"));
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(1, ActiveScene);
		Assert.False(ExceptionLogged());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnUpdatePushedWithTheSplashsFacebookLoginHoldsItThereUntilContinue(bool required)
	{
		FacebookToMenu();
		Restart();
		// The update message arrives with the splash's Facebook connect request. A value of false
		// should show the minor pop-up and true the major one.
		PushWithTheLogin("CLIENT_UPDATE", "{'updateRequired':" + (required ? "true" : "false") + ",'gameVersion':'2.0'}", "FacebookConnectRequest");
		FacebookSignsIn();
		EngineHost.LoadScene(0);
		var splash = Object.FindObjectOfType<SplashManager>();
		EngineHost.Run(90);
		Assert.Equal(0, ActiveScene);
		Assert.Equal(!required, splash.minorUpdatePopUp.activeSelf);
		Assert.Equal(required, splash.majorUpdatePopUp.activeSelf);
		Assert.Contains("PopUpCome", (required ? splash.majorUpdatePopUp : splash.minorUpdatePopUp).GetComponent<Animator>().played);
		// LoginSafe stays false while the pop-up holds the splash.
		Assert.False(UltimateController.Instance.LoginSafe);
		splash.UpdateButtonPressed();
		// Pressing update stores the pushed version and logs the store URL it opens.
		Assert.Equal("2.0", UltimateController.Instance.currentVersion);
		Assert.True(Logged("OpenURL: market://"));
		if (!required)
		{
			// Only the minor update can be passed over, and Continue then reaches the menu within
			// 10 frames.
			splash.MinorUpdateContinue();
			Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		}
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void TheSplashLoadedAgainKeepsTheManagersOfTheFirstLoad()
	{
		PlayerBackend();
		ToMenu();
		UltimateController first = UltimateController.Instance;
		EngineHost.LoadScene(0);
		EngineHost.Run(5);
		// A second load of scene 0 keeps the first UltimateController rather than replacing it.
		Assert.Same(first, UltimateController.Instance);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void SavedSettingsLoadOnTheNextStartAndTheLoginSkipsThePrivacyPopUp()
	{
		PlayerBackend();
		ToMenu();
		Restart();
		FullLoginScript login = ToLogin();
		// Both flags come from the settings the first run saved, so the device login reaches the
		// menu without the privacy pop-up.
		Assert.True(UltimateController.Instance.isPrivacyShowed);
		Assert.True(UltimateController.Instance.isDeviceLogBefore);
		login.DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		Assert.False(login.privacyPopUp.activeSelf);
	}

	[Fact]
	public void WithoutInternetTheSplashShowsAHintAsksToConnectAndGoesOnOnceConnected()
	{
		EngineHost.WebHost = LocalWeb;
		EngineHost.Reachability = NetworkReachability.NotReachable;
		PlayerBackend();
		EngineHost.LoadScene(0);
		var splash = Object.FindObjectOfType<SplashManager>();
		Animator popUp = splash.connectionPopUp.GetComponent<Animator>();
		EngineHost.Run(10);
		Assert.StartsWith("Hint: ", splash.hintText.text);
		Assert.True(splash.connectionPopUp.activeSelf);
		// While the network is still unreachable, pressing connect only logs and the game stays on
		// scene 0.
		splash.ConnectNowButtonPressed();
		Assert.True(Logged("still no internet"));
		Assert.Equal(0, ActiveScene);

		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		splash.ConnectNowButtonPressed();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 5));
		// Only once reachability returns does the pop-up go and the login scene load.
		Assert.Equal(new[] { "PopUpCome", "PopUpGo" }, popUp.played);
	}
}
