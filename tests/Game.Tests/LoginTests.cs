using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : StartFixture
{
	[Fact]
	public void DeviceLoginLoadsThePlayerIntoUltimateController()
	{
		Online();
		Backend(Answer);
		FullLoginScript login = ToLogin();
		UltimateController.Instance.isPrivacyShowed = true;
		login.DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 20));
		// what the menu's prefabs hold beyond the placeholders, on the player-info path
		var menu = GameObject.Find("Controller").GetComponent<MainMenuController>();
		menu.accountSettingsName.AddComponent<Text>();
		menu.accountSettingFrame.AddComponent<Image>();
		menu.createRoomItem.MyGoldText.AddComponent<Text>();
		menu.table3.LockPrice.AddComponent<Text>();
		menu.settingsMenu.SetActive(false);
		EngineHost.Run(60);

		UltimateController u = UltimateController.Instance;
		Assert.Equal("Guest 1", u.playerProfileClass.displayName);
		Assert.Equal(1200, u.playerProfileClass.gold);
		Assert.True(u.settingsClass.vibration);
		Assert.Equal(2, u.inventoryClass.rooms[0].roomId);
		Assert.Equal(7, u.statisticsClass.wins);
		Assert.Equal("Ann", u.friendsClass.ingames[0].displayName);
		Assert.Equal(new[] { 1, 2, 3 }, u.roomClass.ConvertAll(r => r.roomId));
		Assert.Equal(500, u.rateBonus);
	}

	[Fact]
	public void FacebookLoginRefusedStaysOnTheLoginScreen()
	{
		Online();
		Backend(Answer);
		FullLoginScript login = ToLogin();
		login.FacebookLogin();
		EngineHost.Run(10);
		Assert.Equal(1, ActiveScene);
		Assert.False(login.loading.activeSelf);
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AMinorUpdateHoldsTheLoginUntilContinueAndTheUpdateButtonRecordsTheVersion()
	{
		Online();
		Backend(Answer);
		FullLoginScript login = ToLogin();
		UltimateController.Instance.isPrivacyShowed = true;
		GSServerStandIn.PushMessage(GSServerStandIn.Data("{\"@class\":\".ScriptMessage\",\"data\":{\"action\":\"CLIENT_UPDATE\",\"content\":{\"updateRequired\":false,\"gameVersion\":\"1.1\"}}}"));
		EngineHost.Step();
		Assert.True(login.minorUpdatePopUp.activeSelf);

		login.DeviceLogin();
		EngineHost.Run(10);
		Assert.Equal(1, ActiveScene);
		Assert.True(UltimateController.Instance.isDeviceLoggedIn);

		login.UpdateButtonPressed();
		Assert.Equal("1.1", UltimateController.Instance.currentVersion);
		Assert.True(Logged("OpenURL: market://"));

		login.MinorUpdateContinue();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 10));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ARequestReachesTheBackendWithItsKeyAndAttributesAndTheAnswerReachesTheCallback()
	{
		Online();
		GSData seen = null;
		Backend((type, req) => { if (type == "LogEventRequest") seen = req; return "{\"scriptData\":{\"ok\":1}}"; });
		ToLogin();
		var attributes = new List<EventAttribute> { new EventAttribute { key = "infoKeys", value = "time" }, new EventAttribute { key = "gold", valueLong = 50 } };
		string answer = null;
		RequestClass.GSRequest("GET_PLAYER_INFO", attributes, r => answer = r.ScriptData.JSON);
		EngineHost.Run(5);
		Assert.Equal("{\"eventKey\":\"GET_PLAYER_INFO\",\"infoKeys\":\"time\",\"gold\":50}", seen.JSON);
		Assert.Equal("{\"ok\":1}", answer);
	}

	[Fact]
	public void ANotAuthAnswerLogsInAgainAndRetries()
	{
		Online();
		var sent = new List<string>();
		Backend((type, req) =>
		{
			sent.Add(type);
			if (type == "LogEventRequest" && sent.FindAll(t => t == "LogEventRequest").Count == 1) return "{\"error\":{\"authentication\":\"NOTAUTH\"}}";
			return Answer(type, req);
		});
		ToLogin();
		sent.Clear();
		var answers = new List<bool>();
		RequestClass.GSRequest("GET_FRIENDS", new List<EventAttribute>(), r => answers.Add(r.HasErrors));
		EngineHost.Run(10);
		Assert.Equal(new[] { "LogEventRequest", "DeviceAuthenticationRequest", "LogEventRequest" }, sent);
		Assert.Equal(new[] { true, false }, answers);
		Assert.True(UltimateController.Instance.isDeviceLoggedIn);
	}

	[Fact]
	public void AThrottledRequestIsRetriedAtMostThreeTimes()
	{
		Online();
		int sent = 0;
		Backend((type, req) => { if (type == "LogEventRequest") sent++; return "{\"error\":{\"error\":\"Throttled\"}}"; });
		ToLogin();
		int answers = 0;
		RequestClass.GSRequest("GET_FRIENDS", new List<EventAttribute>(), r => answers++);
		EngineHost.Run(40);
		Assert.Equal(1 + 3, sent);
		Assert.Equal(4, answers);
	}

	[Fact]
	public void WithoutInternetARequestNeverReachesTheBackendAndTheMenuGoesBackToLogin()
	{
		Online();
		int sent = 0;
		Backend((type, req) => { if (type == "LogEventRequest") sent++; return Answer(type, req); });
		ToLogin();
		GameObject.Find("Controller").GetComponent<Loader>().LoadMainMenu();
		Assert.Equal(2, ActiveScene);
		EngineHost.WebHost = "http://127.0.0.1:1";
		bool answered = false;
		RequestClass.GSRequest("GET_FRIENDS", new List<EventAttribute>(), r => answered = true);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 10));
		Assert.False(answered);
		Assert.Equal(0, sent);
	}
}
