/*
 * Exercises push notifications and Facebook sign-in against the scripted backend that the
 * constructor sets up before each test. FirebaseMessaging.DeliverToken and DeliverMessage feed
 * tokens and messages into the game, while FacebookToMenu and FacebookSignsIn drive the Facebook
 * path. A loopback web host, started once per process through Lazy and shared by all tests, serves
 * the profile picture. The tests then check the recorded requests, the active scene and
 * UltimateController's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Facebook.Unity;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

/// <summary>Job 14: push notifications; job 15: Facebook sign-in and the player's profile picture.</summary>
public class ServiceTests : GameTest
{
	public ServiceTests() { PlayerBackend(); }

	/// <summary>A web host on this machine that answers every request with a 2x1 PNG picture.</summary>
	static readonly Lazy<string> PictureWeb = new Lazy<string>(() =>
	{
		// The picture's bytes are kept as base64, and the picture test relies only on the width
		// being 2.
		byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAAAAADRSSBWAAAAC0lEQVR4nGP4/x8AAwAB//wl3FEAAAAASUVORK5CYII=");
		// The reply is a fixed HTTP/1.1 200 header with the exact Content-Length and Connection:
		// close, followed by the picture bytes.
		byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n").Concat(png).ToArray();
		// Port 0 lets the system choose a free loopback port, which is read back from
		// LocalEndpoint to build the returned address.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		// The background thread serves one connection at a time for as long as the process lives.
		// It reads once (up to 8192 bytes, ignoring the content), sends the same answer and shuts
		// the socket, so every URL yields the same picture.
		new Thread(() => { while (true) using (Socket client = server.AcceptSocket()) { client.Receive(new byte[8192]); client.Send(answer); client.Shutdown(SocketShutdown.Both); } }) { IsBackground = true }.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
	});

	[Fact]
	public void AFacebookLoginReachesTheBackendWithItsTokenAndOpensTheMenuWithThePlayersPicture()
	{
		// The action sets the picture host and delivers the token tok-1. The token must then reach
		// the backend as an FCM push registration.
		MainMenuController menu = FacebookToMenu(() => { EngineHost.WebHost = PictureWeb.Value; FirebaseMessaging.DeliverToken("tok-1"); });
		EngineHost.Run(70);

		Assert.Equal(1, Requests("\"accessToken\":\"fb-tok\""));
		Assert.Equal(0, Requests("DeviceAuthenticationRequest"));
		Assert.True(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(1, Requests("PushRegistrationRequest {\"pushId\":\"tok-1\",\"deviceOS\":\"FCM\"}"));
		// A width of 2 shows the downloaded picture became the avatar, and the profile menu shares
		// that same sprite.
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
		// Without FacebookSignsIn the sign-in is refused: loading hides, scene 1 stays, and no
		// connect request is sent.
		Assert.False(login.loading.activeSelf);
		Assert.Equal(1, ActiveScene);
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);
		Assert.Equal(0, Requests("FacebookConnectRequest"));
	}

	/// <summary>Issue 24.25: a Facebook player back to his game against the computer while the backend's metadata fails.</summary>
	[Fact]
	public void AFailedMetadataRequestOfAResumedGameIsRetriedEveryThreeSeconds()
	{
		FacebookToMenu().OpenCrateRoom(4);
		// Within 300 frames, room 4 must open scene 3 and deal 10 cards before the restart.
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && UltimateController.Instance.myCards.Count == 10, 300));
		Restart();
		FacebookSignsIn();
		// GET_META_DATA keeps failing with 'down' for the rest of the test.
		Failing("GET_META_DATA", 1000, "'down'");
		// The list is shared with the backend's recorder, so it is locked as in Has; clearing it
		// leaves only the reload's requests to count.
		lock (requests) requests.Clear();
		EngineHost.LoadScene(0);
		EngineHost.Run(30 * 10);   // 10 s: the request and a retry every three seconds, not one every few frames
		// At 30 frames a second, the first request plus retries at 3, 6 and 9 seconds give 3 or 4
		// requests, depending on timing.
		Assert.InRange(Requests("GET_META_DATA"), 3, 4);
	}

	[Fact]
	public void ATokenArrivingJustAfterLoginIsRegisteredThreeSecondsLater()
	{
		ToLogin().DeviceLogin();
		EngineHost.Run(30);
		FirebaseMessaging.DeliverToken("tok-2");
		// Nothing goes out right after delivery; the 70 further frames cover the three-second
		// wait.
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
		// Each field is parsed to its own type: 1500.75 becomes the long 1500, 12.5 a float and
		// 3.0 the int 3. The promoId of $promo ends up null.
		Assert.Equal(("Gold!", "gold_2", 1500L, 12.5f, 3), (n.title, n.productId, n.goldProductAmount, n.goldPromoPercent, n.xpBoostUsage));
		Assert.Null(n.promoId);

		// a bad amount drops the whole message
		message.Data["goldProductAmount"] = "lots";
		// The FormatException escapes DeliverMessage, and the earlier notification object stays in
		// place.
		Assert.Throws<FormatException>(() => FirebaseMessaging.DeliverMessage(message));
		Assert.Same(n, UltimateController.Instance.pushNotification);
	}
}
