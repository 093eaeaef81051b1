using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Firebase.Messaging;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The managers that scene 0 puts on their own objects (without the splash), a local web host that answers
/// the game's web requests, and the main menu loaded with a player that the backend's answers give.
/// </summary>
public abstract class MenuStageTest : GameTest, IDisposable
{
	protected const string PlayerInfo = "{\"scriptData\":{\"profile\":{\"playerId\":\"p1\",\"displayName\":\"Ann Lee\",\"level\":5,\"gold\":5000,\"avatarId\":\"avatar_2\",\"frameId\":\"frame_1\",\"charmId\":\"charm_1\"},"
		+ "\"inventory\":{\"items\":[{\"itemId\":\"frame_1\",\"type\":1}],\"rooms\":[]},\"statistics\":{\"gamesPlayed\":10,\"wins\":7,\"loses\":3,\"gins\":2},"
		+ "\"settings\":{},\"status\":{},\"inbox\":{\"transactions\":[]},\"rewardedVideo\":{}}}";
	protected readonly List<string> requests = new List<string>();
	protected readonly List<string> webPaths = new List<string>();
	protected byte[] webBody = new byte[0];
	HttpListener web;

	protected void StartManagers(Func<string, GSData, string> backend)
	{
		web = new HttpListener();
		for (int port = 18600; ; port++)
		{
			try { web.Prefixes.Clear(); web.Prefixes.Add("http://127.0.0.1:" + port + "/"); web.Start(); EngineHost.WebHost = "http://127.0.0.1:" + port; break; }
			catch (HttpListenerException) { web = new HttpListener(); }
		}
		HttpListener listener = web;
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				try
				{
					HttpListenerContext c = listener.GetContext();
					lock (webPaths) webPaths.Add(c.Request.Url.PathAndQuery);
					c.Response.OutputStream.Write(webBody, 0, webBody.Length);
					c.Response.Close();
				}
				catch (Exception) { }
			}
		});
		Backend((type, req) => { lock (requests) requests.Add(type + " " + req.JSON); return backend(type, req); });
		EngineHost.RegisterScene(9, "Managers",
			new SceneObject("GameSparks", typeof(GameSparksManager), typeof(GameSparks.Platforms.GameSparksUnity)),
			new SceneObject("UltimateController", typeof(UltimateController)), new SceneObject("GSHelper", typeof(GSHelper)),
			new SceneObject("Listener", typeof(Listener)), new SceneObject("FBHelper", typeof(FBHelper)),
			new SceneObject("NotificationManager", typeof(NotificationManager)));
		EngineHost.LoadScene(9);
		EngineHost.Run(2);
	}

	/// <summary>Scene 2 after the backend's first answers, with the Animator and Text that its prefabs hold.</summary>
	protected GameObject LoadMenu()
	{
		EngineHost.LoadScene(2);
		EngineHost.Step();
		GameObject controller = GameObject.Find("Controller");
		MainMenuController menu = controller.GetComponent<MainMenuController>();
		menu.createRoomItem.MyGoldText.AddComponent<Text>();
		menu.accountSettingsName.AddComponent<Text>();
		menu.accountSettingFrame.AddComponent<Image>();
		menu.settingsMenu.SetActive(false);
		EngineHost.Run(30);
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
		return controller;
	}

	/// <summary>A pop-up as its prefab holds it: an Animator, and child 1 with the message Text at child 2 and a button at child 3.</summary>
	protected static void PopUp(GameObject popUp)
	{
		popUp.AddComponent<Animator>();
		Transform body = new GameObject("Body").transform;
		new GameObject("Title").transform.SetParent(popUp.transform);
		body.SetParent(popUp.transform);
		for (int i = 0; i < 4; i++) new GameObject("Child" + i).transform.SetParent(body);
		body.GetChild(2).gameObject.AddComponent<Text>();
		body.GetChild(3).gameObject.AddComponent<Button>();
		new GameObject("On").transform.SetParent(body.GetChild(3));
		new GameObject("Off").transform.SetParent(body.GetChild(3));
	}

	protected static bool Played(GameObject popUp, string state) => popUp.GetComponent<Animator>().played.Contains(state);

	protected static bool ExceptionLogged()
	{
		lock (EngineHost.Logged) return EngineHost.Logged.Any(l => l.StartsWith("Exception"));
	}

	protected int Requests(string fragment)
	{
		lock (requests) return requests.Count(r => r.Contains(fragment));
	}

	public new void Dispose()
	{
		if (web != null) web.Close();
		base.Dispose();
	}
}

/// <summary>Job 14: push notifications; job 15: Facebook sign-in, invites, shares and profile pictures.</summary>
public class ServiceTests : MenuStageTest
{
	const string Login = "{\"userId\":\"u1\",\"displayName\":\"Ann\",\"scriptData\":{\"extra\":{\"appRateBonus\":100}}}";

	public ServiceTests()
	{
		StartManagers((type, req) => type == "DeviceAuthenticationRequest" ? Login : "{\"registrationId\":\"r1\"}");
	}

	[Fact]
	public void ATokenDeliveredIsRegisteredWithTheBackendAtLogin()
	{
		FirebaseMessaging.DeliverToken("tok-1");
		bool loggedIn = false;
		GSHelper.Instance.DeviceLogin(() => loggedIn = true);
		EngineHost.Run(5);

		Assert.True(loggedIn);
		Assert.Equal(1, Requests("PushRegistrationRequest {\"pushId\":\"tok-1\",\"deviceOS\":\"FCM\"}"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ATokenArrivingJustAfterLoginIsRegisteredThreeSecondsLater()
	{
		GSHelper.Instance.DeviceLogin(() => { });
		EngineHost.Run(30);
		FirebaseMessaging.DeliverToken("tok-2");
		Assert.Equal(0, Requests("PushRegistrationRequest"));
		EngineHost.Run(70);
		Assert.Equal(1, Requests("PushRegistrationRequest {\"pushId\":\"tok-2\""));
	}

	[Fact]
	public void AMessageReceivedBecomesThePendingNotification()
	{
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

	[Fact]
	public void FacebookSignInInviteAndShareAreRefused()
	{
		bool? success = null;
		FBHelper.Instance.FacebookLogin(ok => success = ok);
		EngineHost.Run(3);
		Assert.False(success);
		Assert.False(UltimateController.Instance.isFacebookLoggedIn);

		FBHelper.Instance.InviteFriends();
		FBHelper.Instance.Share();
		Assert.True(Logged("{\"error\":\"Not logged in\"}"));
		Assert.True(Logged("Share Link: Not logged in"));
		Assert.Equal(0, Requests("FacebookConnectRequest"));
	}

	[Fact]
	public void AProfilePictureLoadsThroughTheWebAndAFailedOneFallsBackToTheAvatar()
	{
		webBody = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAAAAADRSSBWAAAAC0lEQVR4nGP4/x8AAwAB//wl3FEAAAAASUVORK5CYII=");
		Image picture = new GameObject("Avatar").AddComponent<Image>();
		StaticCoroutine.StartStaticCoroutine(Utilities.LoadImage(FBHelper.FacebookProfilePicture("123"), picture.gameObject));
		EngineHost.Run(3);

		lock (webPaths) Assert.Contains("/123/picture?width=300&height=300", webPaths);
		Assert.Equal(2, picture.sprite.texture.width);
		Assert.Equal(2f, picture.GetComponent<AspectRatioFitter>().aspectRatio);

		webBody = new byte[0];
		StaticCoroutine.StartStaticCoroutine(Utilities.LoadImage("http://graph.facebook.com/456/picture", picture.gameObject));
		EngineHost.Run(3);
		Assert.Same(Resources.Load("Profile/Avatars/avatar_1", typeof(Sprite)), picture.sprite);
		Assert.True(picture.GetComponent<AspectRatioFitter>() == null);
		Assert.False(ExceptionLogged());
	}
}
