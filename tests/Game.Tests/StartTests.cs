using System.Net;
using System.Threading.Tasks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>The start's shared fixture: a local address for the connectivity probe and the backend's answers to a device player.</summary>
public abstract class StartFixture : GameTest
{
	/// <summary>Answers the scripts' connectivity probe from this machine.</summary>
	protected static void Online()
	{
		EngineHost.WebHost = LocalWeb;
	}

	/// <summary>The backend's answers to a device player: login, player info, friends, rooms.</summary>
	protected static string Answer(string type, GSData req)
	{
		if (type == "DeviceAuthenticationRequest")
			return "{\"userId\":\"u1\",\"displayName\":\"Guest 1\",\"scriptData\":{\"extra\":{\"appRateBonus\":500}}}";
		switch (req.GetString("eventKey"))
		{
			case "GET_PLAYER_INFO":
				return "{\"scriptData\":{\"profile\":{\"playerId\":\"u1\",\"displayName\":\"Guest 1\",\"level\":3,\"gold\":1200},"
					+ "\"settings\":{\"sounds\":true,\"vibration\":true},\"inventory\":{\"items\":[],\"rooms\":[{\"roomId\":2}]},"
					+ "\"status\":{},\"inbox\":{\"transactions\":[]},\"statistics\":{\"wins\":7,\"loses\":3},\"rewardedVideo\":{}}}";
			case "GET_FRIENDS":
				return "{\"scriptData\":{\"ingames\":[{\"playerId\":\"f1\",\"displayName\":\"Ann\"}],\"socials\":[]}}";
			case "GET_META_DATA":
				return "{\"scriptData\":{\"rooms\":[{\"roomId\":2,\"unlockLevel\":5},{\"roomId\":1,\"unlockLevel\":1},{\"roomId\":3,\"unlockLevel\":10}],\"items\":[],\"dialogs\":[]}}";
		}
		return "{\"scriptData\":{\"products\":[]}}";
	}

	/// <summary>Starts the game at the splash and runs until the login scene is up, its pop-ups holding their Animators.</summary>
	protected static FullLoginScript ToLogin()
	{
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 100));
		var login = GameObject.Find("Controller").GetComponent<FullLoginScript>();
		foreach (GameObject popUp in new[] { login.connectionPopUp, login.privacyPopUp, login.minorUpdatePopUp, login.majorUpdatePopUp })
		{
			popUp.AddComponent<Animator>();
			popUp.SetActive(false);
		}
		EngineHost.Step();
		return login;
	}

	/// <summary>A fresh start of the game on the same data folder (what the engine and the test base reset).</summary>
	protected void Restart()
	{
		string folder = dataPath;
		_ = new Fresh();
		EngineHost.DataPath = folder;
	}

	sealed class Fresh : GameTest { }

	protected StartFixture()
	{
		// RequestClass's retry counter is shared by all requests and kept in a static field, which the test base does not clear.
		typeof(RequestClass).GetField("_eventSendCount", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0);
	}

	protected static bool ExceptionLogged()
	{
		lock (EngineHost.Logged) return EngineHost.Logged.Exists(l => l.StartsWith("Exception"));
	}
}

public class StartTests : StartFixture
{
	[Fact]
	public void SplashShowsAHintAndGoesToLoginWhenTheBackendIsDown()
	{
		EngineHost.LoadScene(0);
		var splash = GameObject.Find("Controller").GetComponent<SplashManager>();
		EngineHost.Step();
		Assert.StartsWith("Hint: ", splash.hintText.text);

		FullLoginScript login = ToLogin();
		Assert.True(Logged("GameSparks Not Connected..."));
		Assert.True(login.connectionPopUp.activeSelf);
		Assert.Contains("PopUpCome", login.connectionPopUp.GetComponent<Animator>().played);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void SplashGoesOnToTheMainMenuAfterADeviceLoginAnsweredByTheBackend()
	{
		Online();
		Backend(Answer);
		FullLoginScript login = ToLogin();
		Assert.False(login.connectionPopUp.activeSelf);

		login.DeviceLogin();
		EngineHost.Run(5);
		Assert.True(login.privacyPopUp.activeSelf);
		Assert.False(ExceptionLogged());
		login.LoadAfterPrivacy();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		Assert.Equal("u1", UltimateController.Instance.userId);
		Assert.True(UltimateController.Instance.isDeviceLogBefore);
	}

	[Fact]
	public void ClientUpdateMessageShowsTheMinorOrTheMajorUpdatePopUp()
	{
		Online();
		Backend(Answer);
		EngineHost.LoadScene(0);
		var splash = GameObject.Find("Controller").GetComponent<SplashManager>();
		splash.minorUpdatePopUp.AddComponent<Animator>();
		splash.majorUpdatePopUp.AddComponent<Animator>();
		splash.minorUpdatePopUp.SetActive(false);
		splash.majorUpdatePopUp.SetActive(false);

		GSServerStandIn.PushMessage(GSServerStandIn.Data("{\"@class\":\".ScriptMessage\",\"data\":{\"action\":\"CLIENT_UPDATE\",\"content\":{\"updateRequired\":false,\"gameVersion\":\"1.1\"}}}"));
		EngineHost.Step();
		Assert.True(splash.minorUpdatePopUp.activeSelf);
		Assert.False(splash.majorUpdatePopUp.activeSelf);
		Assert.True(UltimateController.Instance.waitForScene);
		Assert.False(UltimateController.Instance.LoginSafe);

		GSServerStandIn.PushMessage(GSServerStandIn.Data("{\"@class\":\".ScriptMessage\",\"data\":{\"action\":\"CLIENT_UPDATE\",\"content\":{\"updateRequired\":true,\"gameVersion\":\"2.0\"}}}"));
		EngineHost.Step();
		Assert.Contains("PopUpCome", splash.majorUpdatePopUp.GetComponent<Animator>().played);
		Assert.Equal("2.0", UltimateController.Instance.clientUpdateClass.gameVersion);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AReturningFacebookPlayerIsSentToFacebookLoginWhichIsRefused()
	{
		Online();
		Backend(Answer);
		EngineHost.LoadScene(0);
		UltimateController.Instance.isFacebookLogBefore = true;
		UltimateController.Instance.OnApplicationPause(true);

		Restart();
		Online();
		Backend(Answer);
		EngineHost.LoadScene(0);
		Assert.True(UltimateController.Instance.isFacebookLogBefore);
		EngineHost.Run(30);
		Assert.True(Logged("Facebook Login Failed"));
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(0, ActiveScene);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void SavedSettingsLoadOnTheNextStartAndTheLoginSkipsThePrivacyPopUp()
	{
		Online();
		Backend(Answer);
		FullLoginScript login = ToLogin();
		login.DeviceLogin();
		EngineHost.Run(5);
		login.LoadAfterPrivacy();
		EngineHost.Run(2);
		UltimateController.Instance.OnApplicationPause(true);

		Restart();
		Online();
		Backend(Answer);
		login = ToLogin();
		Assert.True(UltimateController.Instance.isPrivacyShowed);
		Assert.True(UltimateController.Instance.isDeviceLogBefore);
		login.DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		Assert.False(login.privacyPopUp.activeSelf);
	}

	[Fact]
	public void WithoutInternetTheSplashAsksToConnectAndGoesOnOnceConnected()
	{
		Online();
		EngineHost.Reachability = NetworkReachability.NotReachable;
		Backend(Answer);
		EngineHost.LoadScene(0);
		var splash = GameObject.Find("Controller").GetComponent<SplashManager>();
		splash.connectionPopUp.AddComponent<Animator>();
		splash.connectionPopUp.SetActive(false);
		EngineHost.Run(10);
		Assert.True(splash.connectionPopUp.activeSelf);
		splash.ConnectNowButtonPressed();
		Assert.True(Logged("still no internet"));
		Assert.Equal(0, ActiveScene);

		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		splash.ConnectNowButtonPressed();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 5));
		Assert.Contains("PopUpGo", splash.connectionPopUp.GetComponent<Animator>().played);
	}
}
