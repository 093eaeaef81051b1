using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh start of the game: no objects, time at 0, the backend's handler unset,
/// the game's static events and singletons cleared, and a data folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Quiet = true;
		EngineHost.Reset();
		GSServerStandIn.Reset();
		Facebook.Unity.FacebookStandIn.Reset();
		GoogleMobileAds.Api.RewardBasedVideoAd.StandInReset();
		Input.Clear();
		EngineHost.DataPath = dataPath;
		EngineHost.WebHost = "http://127.0.0.1:9"; // the scripts' web requests stay on this machine: nothing answers here
		EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		foreach (var field in startValues)
			field.Key.SetValue(null, field.Value);
		foreach (Type t in typeof(UltimateController).Assembly.GetTypes().Where(t => !t.IsAbstract && IsSingleton(t)))
		{
			Type s = typeof(MonoSingleton<>).MakeGenericType(t);
			s.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			s.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}
		Scenes.Register();
		lock (EngineHost.Logged) EngineHost.Logged.Clear();
	}

	/// <summary>The game's static fields as a fresh start has them (taken before the first test runs any script).</summary>
	static readonly System.Collections.Generic.Dictionary<FieldInfo, object> startValues = typeof(UltimateController).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsInitOnly && !f.IsLiteral)
		.ToDictionary(f => f, f => f.GetValue(null));

	static bool IsSingleton(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
			if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(MonoSingleton<>)) return true;
		return false;
	}

	/// <summary>Sets the backend's side: answers each request (type name, request data) with a JSON text.</summary>
	protected static void Backend(Func<string, GSData, string> answer)
	{
		GSServerStandIn.Handler = (type, data) => { string a = answer(type, data); return a == null ? null : GSServerStandIn.Data(a); };
	}

	/// <summary>The requests the player's backend (PlayerBackend) got, as "Type {json}".</summary>
	protected readonly System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();

	/// <summary>
	/// What the player's backend answers, by event key (LogEventRequest) or by request type: a returning device player
	/// with three tables and five gold packages. A test changes what it needs; null leaves a request unanswered.
	/// </summary>
	protected readonly System.Collections.Generic.Dictionary<string, string> answers = new System.Collections.Generic.Dictionary<string, string>
	{
		["DeviceAuthenticationRequest"] = "{'userId':'p1','displayName':'Ann Lee','scriptData':{'extra':{'appRateBonus':500}}}",
		["GET_PLAYER_INFO"] = "{'scriptData':{'profile':{'playerId':'p1','displayName':'Ann Lee','level':3,'gold':800,'xp':10,'xpForNextLevel':90,"
			+ "'avatarId':'avatar_2','frameId':'frame_1','charmId':'charm_1','cardFrontId':'card_front_1'},'settings':{'sounds':true,'vibration':true,"
			+ "'friendRequest':true,'challengeRequests':true,'emoticons':true},'inventory':{'items':[{'itemId':'frame_1','type':1}],'rooms':[]},'status':{},"
			+ "'inbox':{'friends':[],'matches':[],'gifts':[],'transactions':[]},'statistics':{'gamesPlayed':10,'wins':7,'loses':3},"
			+ "'rewardedVideo':{'availableInMs':5400000,'remainingVideo':5}}}",
		["GET_FRIENDS"] = "{'scriptData':{'ingames':[{'playerId':'f1','displayName':'Bob Ray','level':4}],'socials':[]}}",
		["GET_META_DATA"] = "{'scriptData':{'rooms':[{'roomId':2,'unlockLevel':5,'unlockPrice':1000,'minBet':200,'maxBet':1000,'betStep':50,'jackpotPercent':10,'scores':[100,200]},"
			+ "{'roomId':1,'unlockLevel':1,'minBet':10,'maxBet':100,'betStep':10,'jackpotPercent':5,'scores':[50,100]},"
			+ "{'roomId':3,'unlockLevel':10,'unlockPrice':5000,'minBet':2000,'maxBet':10000,'betStep':500,'jackpotPercent':20,'scores':[150,300]}],'items':[],'dialogs':[]}}",
		["GET_PRODUCT_LIST"] = "{'scriptData':{'products':[{'product':'gold_5','gold':500000},{'product':'gold_1','gold':25000},"
			+ "{'product':'gold_3','gold':120000},{'product':'gold_2','gold':60000},{'product':'gold_4','gold':250000}]}}",
	};

	/// <summary>
	/// Sets the backend's side to the player's: answers from `answers` (others {"scriptData":{}}), requests kept in
	/// `requests`; a new player's game request is answered, as the backend's script does, with a game against its bot.
	/// </summary>
	protected void PlayerBackend()
	{
		GSServerStandIn.Handler = (type, req) =>
		{
			string key = type == "LogEventRequest" ? req.GetString("eventKey") : type;
			lock (requests) requests.Add(type + " " + req.JSON);
			if (key == "SINGLE_PLAYER_REQUEST_2" && req.GetString("requestAction") == "CreateGame")
				Push("SINGLE_PLAYER_FOUND", "{'singlePlayerInfo':{'roomId':'1','score':'50','bet':10,'initialJackpot':0,"
					+ "'player':{'playerId':'p1','peerId':1,'displayName':'Ann Lee','level':3,'gold':800,'statistics':{}},"
					+ "'bot':{'playerId':'bot','peerId':2,'displayName':'Bot','level':3,'gold':5000,'cheatPercent':0,'statistics':{}}}}");
			if (!answers.TryGetValue(key, out string a)) a = "{'scriptData':{}}";
			return a == null ? null : GSServerStandIn.Data(a);
		};
	}

	/// <summary>The player's backend, answering the first `times` requests of the key (event key or type) with the error.</summary>
	protected void Failing(string key, int times, string error)
	{
		PlayerBackend();
		var player = GSServerStandIn.Handler;
		GSServerStandIn.Handler = (type, req) => { GSData a = player(type, req); return (req.GetString("eventKey") ?? type) == key && times-- > 0 ? GSServerStandIn.Data("{'error':" + error + "}") : a; };
	}

	/// <summary>The game put to the background (it saves), then a fresh start on the same data folder with the player's backend.</summary>
	protected void Restart()
	{
		UltimateController.Instance.OnApplicationPause(true);
		string folder = dataPath;
		_ = new Fresh();
		EngineHost.DataPath = folder;
		EngineHost.WebHost = LocalWeb;
		PlayerBackend();
	}

	sealed class Fresh : GameTest { }

	/// <summary>How many requests the backend got that hold the fragment.</summary>
	protected int Requests(string fragment)
	{
		lock (requests) return requests.Count(r => r.Contains(fragment));
	}

	/// <summary>A script message of the backend (action and content), as its scripts push it.</summary>
	protected static void Push(string action, string content = "{}")
	{
		GSServerStandIn.PushMessage(GSServerStandIn.Data("{'@class':'.ScriptMessage','data':{'action':'" + action + "','content':" + content + "}}"));
	}

	/// <summary>The game from scene 0, with the connectivity probe answered here, up to the login scene.</summary>
	protected static FullLoginScript ToLogin()
	{
		EngineHost.WebHost = LocalWeb;
		EngineHost.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 1, 300));
		return UnityEngine.Object.FindObjectOfType<FullLoginScript>();
	}

	/// <summary>From scene 0: the guest button, the privacy pop-up accepted if it shows, then the main menu's first answers.</summary>
	protected static MainMenuController ToMenu()
	{
		FullLoginScript login = ToLogin();
		login.DeviceLogin();
		EngineHost.RunUntil(() => login.privacyPopUp.activeSelf || ActiveScene != 1, 60);
		if (ActiveScene == 1) login.LoadAfterPrivacy();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		EngineHost.Run(30);
		return UnityEngine.Object.FindObjectOfType<MainMenuController>();
	}

	/// <summary>Facebook signs the player in with the token "fb-tok" (every other call is answered with nothing).</summary>
	protected static void FacebookSignsIn()
	{
		Facebook.Unity.FacebookStandIn.Handler = (call, argument) => call == "LogInWithReadPermissions" ? "{\"access_token\":\"fb-tok\"}" : "{}";
	}

	/// <summary>
	/// From scene 0: the login scene's Facebook button, signed in, the backend's Facebook login answered as its device
	/// login, privacy accepted, the menu up. onLoginScene runs when the login scene is up.
	/// </summary>
	protected MainMenuController FacebookToMenu(Action onLoginScene = null)
	{
		FacebookSignsIn();
		answers["FacebookConnectRequest"] = answers["DeviceAuthenticationRequest"];
		if (GSServerStandIn.Handler == null) PlayerBackend();
		FullLoginScript login = ToLogin();
		onLoginScene?.Invoke();
		login.FacebookLogin();
		Assert.True(EngineHost.RunUntil(() => login.privacyPopUp.activeSelf, 60));
		login.LoadAfterPrivacy();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 2, 60));
		EngineHost.Run(30);
		return UnityEngine.Object.FindObjectOfType<MainMenuController>();
	}

	/// <summary>A new player's "Play now" from the menu: the table, the backend's game against its bot and the deal.</summary>
	protected static InGameController PlayNow()
	{
		ToMenu().OpenCrateRoom(4);
		UltimateController uc = UltimateController.Instance;
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && uc.myCards.Count == 10 && uc.enemyCard.Count == 10, 300));
		return UnityEngine.Object.FindObjectOfType<InGameController>();
	}

	protected static bool ExceptionLogged()
	{
		lock (EngineHost.Logged) return EngineHost.Logged.Any(l => l.StartsWith("Exception"));
	}

	protected static bool Logged(string fragment)
	{
		lock (EngineHost.Logged) return EngineHost.Logged.Any(l => l.Contains(fragment));
	}

	static string localWeb;
	/// <summary>The start's answerer on this machine for the scripts' web requests (the connectivity probe).</summary>
	public static string LocalWeb => localWeb ??= Program.AnswerOnThisMachine();

	protected static int ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

	public void Dispose()
	{
		EngineHost.Reset();
		GSServerStandIn.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}
}
