using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

/// <summary>Job 14: push notifications; job 15: Facebook sign-in and the player's profile picture.</summary>
public class ServiceTests : GameTest
{
	public ServiceTests() { PlayerBackend(); }

	/// <summary>
	/// The Facebook button on the login scene, the sign-in answered with the token "fb-tok" and the backend's
	/// Facebook login as its device login; privacy accepted; the menu up, its pictures from PictureWeb.
	/// </summary>
	internal static MainMenuController FacebookToMenu(Dictionary<string, string> answers, Action onLoginScene = null)
	{
		answers["FacebookConnectRequest"] = answers["DeviceAuthenticationRequest"];
		FacebookStandIn.Handler = (call, argument) => call == "LogInWithReadPermissions" ? "{\"access_token\":\"fb-tok\"}" : "{}";
		FullLoginScript login = ToLogin();
		EngineHost.WebHost = PictureWeb;
		onLoginScene?.Invoke();
		login.FacebookLogin();
		Assert.True(EngineHost.RunUntil(() => login.privacyPopUp.activeSelf, 60));
		login.LoadAfterPrivacy();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		EngineHost.Run(100);
		return UnityEngine.Object.FindObjectOfType<MainMenuController>();
	}

	static string pictureWeb;
	/// <summary>A web host on this machine that answers every request with a 2x1 PNG picture.</summary>
	static string PictureWeb => pictureWeb ??= Serve(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAAAAADRSSBWAAAAC0lEQVR4nGP4/x8AAwAB//wl3FEAAAAASUVORK5CYII="));

	static string Serve(byte[] body)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add(host + "/");
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				c.Response.OutputStream.Write(body, 0, body.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return host;
	}

	[Fact]
	public void AFacebookLoginReachesTheBackendWithItsTokenAndOpensTheMenuWithThePlayersPicture()
	{
		MainMenuController menu = FacebookToMenu(answers, () => FirebaseMessaging.DeliverToken("tok-1"));

		Assert.Equal(1, Requests("\"accessToken\":\"fb-tok\""));
		Assert.Equal(0, Requests("DeviceAuthenticationRequest"));
		Assert.True(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(1, Requests("PushRegistrationRequest {\"pushId\":\"tok-1\",\"deviceOS\":\"FCM\"}"));
		Assert.Equal(2, menu.avatar.sprite.texture.width);
		Assert.Same(menu.avatar.sprite, menu.profileMenuAvatar.sprite);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ARefusedFacebookSignInStaysOnTheLoginScene()
	{
		FullLoginScript login = ToLogin();
		login.FacebookLogin();
		EngineHost.Run(10);
		Assert.False(login.loading.activeSelf);
		Assert.Equal(1, ActiveScene);
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(0, Requests("FacebookConnectRequest"));
	}

	[Fact]
	public void ATokenArrivingJustAfterLoginIsRegisteredThreeSecondsLater()
	{
		ToLogin().DeviceLogin();
		EngineHost.Run(30);
		FirebaseMessaging.DeliverToken("tok-2");
		Assert.Equal(0, Requests("PushRegistrationRequest"));
		EngineHost.Run(70);
		Assert.Equal(1, Requests("PushRegistrationRequest {\"pushId\":\"tok-2\""));
	}

	[Fact]
	public void AMessageReceivedBecomesThePendingNotification()
	{
		ToLogin();
		var message = new FirebaseMessage { From = "fcm", Notification = new FirebaseNotification { Title = "Gold!" } };
		message.Data = new Dictionary<string, string> { ["title"] = "Gold!", ["productId"] = "gold_2", ["goldProductAmount"] = "1500.75",
			["goldPromoPercent"] = "12.5", ["xpBoostUsage"] = "3.0", ["promoId"] = "$promo" };
		FirebaseMessaging.DeliverMessage(message);

		PushNotification n = UltimateController.Instance.pushNotification;
		Assert.Equal(("Gold!", "gold_2", 1500L, 12.5f, 3), (n.title, n.productId, n.goldProductAmount, n.goldPromoPercent, n.xpBoostUsage));
		Assert.Null(n.promoId);

		// a bad amount drops the whole message
		message.Data["goldProductAmount"] = "lots";
		Assert.Throws<FormatException>(() => FirebaseMessaging.DeliverMessage(message));
		Assert.Same(n, UltimateController.Instance.pushNotification);
	}
}
