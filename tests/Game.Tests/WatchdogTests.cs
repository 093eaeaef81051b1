using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 16: the connection watchdog, the re-login when the backend ends the session, and request retries.</summary>
public class WatchdogTests : GameTest
{
	/// <summary>A closed port on this machine: the probe fails at once.</summary>
	internal const string Closed = "http://127.0.0.1:9";

	static void Seconds(float s) { EngineHost.Run((int)(s / EngineHost.FrameStep)); }

	/// <summary>The managers of scene 0, then the table of an online game whose turns keep coming.</summary>
	void AtTheTable()
	{
		Backend((type, req) => "{}");
		EngineHost.LoadScene(0);
		EngineHost.Step();
		EngineHost.LoadScene(3);
		EngineHost.Run(2);
		UnityEngine.Object.FindObjectOfType<InGameCountdown>().waitSec = 100000;
	}

	[Fact]
	public void ThreeFailedChecksInARowAtTheTableGoBackToLogin()
	{
		EngineHost.WebHost = Closed;
		AtTheTable();
		Seconds(20);   // checks at 1 s and 11 s failed
		Assert.Equal(3, ActiveScene);
		Seconds(3);    // the third, at 21 s
		Assert.Equal(1, ActiveScene);
	}

	[Fact]
	public void TheLoginSceneIsNotLoadedAgainByFailedChecks()
	{
		EngineHost.WebHost = Closed;
		Backend((type, req) => "{}");
		EngineHost.LoadScene(0);
		EngineHost.Step();
		EngineHost.LoadScene(1);
		EngineHost.Run(2);
		FullLoginScript login = UnityEngine.Object.FindObjectOfType<FullLoginScript>();
		Seconds(35);
		Assert.Same(login, UnityEngine.Object.FindObjectOfType<FullLoginScript>());
	}

	[Fact]
	public void OneCheckThatPassesStartsTheCountAgain()
	{
		EngineHost.WebHost = Closed;
		AtTheTable();
		Seconds(15);   // 1 s and 11 s failed
		EngineHost.WebHost = TableFixture.WebHost;
		Seconds(10);   // 21 s passed
		EngineHost.WebHost = Closed;
		Seconds(20);   // 31 s and 41 s failed: two in a row
		Assert.Equal(3, ActiveScene);
		Seconds(10);   // 51 s: the third
		Assert.Equal(1, ActiveScene);
	}

	[Fact]
	public void SessionTerminatedLogsInAgainAsTheDeviceOrWithFacebook()
	{
		var sent = new List<string>();
		Backend((type, req) => { sent.Add(type); return type == "DeviceAuthenticationRequest" ? "{\"userId\":\"u1\",\"displayName\":\"Ann\"}" : "{}"; });
		EngineHost.LoadScene(0);
		EngineHost.Run(3);
		sent.Clear();

		GameSparks.Core.GSServerStandIn.PushMessage(GameSparks.Core.GSServerStandIn.Data("{\"@class\":\".SessionTerminatedMessage\"}"));
		EngineHost.Run(3);
		Assert.Equal(new[] { "DeviceAuthenticationRequest" }, sent);
		Assert.True(UltimateController.Instance.isDeviceLoggedIn);
		Assert.Equal("u1", UltimateController.Instance.userId);

		sent.Clear();
		UltimateController.Instance.isFacebookLogBefore = true;
		GameSparks.Core.GSServerStandIn.PushMessage(GameSparks.Core.GSServerStandIn.Data("{\"@class\":\".SessionTerminatedMessage\"}"));
		EngineHost.Run(3);
		Assert.DoesNotContain("DeviceAuthenticationRequest", sent);
		Assert.True(Logged("Connecting Facebook With GameSparks..."));
	}
}
