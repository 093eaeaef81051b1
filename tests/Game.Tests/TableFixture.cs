using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table as the scene file and the prefabs would hold it: the 52 card prefabs in CardArray, the scene objects
/// InGameController reads beyond blank placeholders, the managers of scene 0, and a game against the computer
/// started the way the game starts it (InGameController.Awake asks the backend for a game for a new player; the
/// backend answers SINGLE_PLAYER_FOUND, which Listener turns into the deal).
/// </summary>
public static class TableFixture
{
	public static readonly string[] Suits = { "sinek", "karo", "kupa", "maça" };

	static string webHost;

	/// <summary>The connectivity probe of RequestClass (http://google.com) answered on this machine.</summary>
	public static string WebHost
	{
		get
		{
			if (webHost != null) return webHost;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(host + "/");
			listener.Start();
			listener.BeginGetContext(Answer, listener);
			return webHost = host;
		}
	}

	static void Answer(IAsyncResult result)
	{
		var listener = (HttpListener)result.AsyncState;
		HttpListenerContext context = listener.EndGetContext(result);
		listener.BeginGetContext(Answer, listener);
		byte[] body = Encoding.UTF8.GetBytes("ok");
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	/// <summary>One card prefab (an asset, never live): Cards values, a BoxCollider2D, seven child renderers.</summary>
	public static GameObject CardPrefab(int suit, int rank)
	{
		string name = Suits[suit - 1] + rank;
		var card = (GameObject)Resources.Load("TableFixture/cards/" + name, typeof(GameObject));
		if (card.GetComponent<Cards>() != null) return card;
		Cards c = card.AddComponent<Cards>();
		c.suit = Suits[suit - 1];
		c.value2 = rank;
		c.value = Math.Min(rank, 10);
		c.sortValue = rank * 10 + suit;
		c.cardId = (suit - 1) * 13 + rank;
		card.AddComponent<BoxCollider2D>();
		for (int i = 0; i < 7; i++)
		{
			var child = (GameObject)Resources.Load("TableFixture/cards/" + name + "/" + i, typeof(GameObject));
			child.AddComponent<SpriteRenderer>();
			child.transform.SetParent(card.transform);
		}
		return card;
	}

	/// <summary>The 52 prefabs in OhNo's order: sinek, karo, kupa, maça; Ace to King.</summary>
	public static List<GameObject> Deck()
	{
		var deck = new List<GameObject>();
		for (int s = 1; s <= 4; s++)
			for (int r = 1; r <= 13; r++) deck.Add(CardPrefab(s, r));
		return deck;
	}

	/// <summary>A card by suit (1 sinek .. 4 maça) and rank, as CardInfoNoServer/CardSaveInfo name it: "karo 7".</summary>
	public static GameObject Prefab(string card)
	{
		string[] p = card.Split(' ');
		return CardPrefab(Array.IndexOf(Suits, p[0]) + 1, int.Parse(p[1]));
	}

	public static string Name(GameObject card)
	{
		Cards c = card.GetComponent<Cards>();
		return c.suit + " " + c.value2;
	}

	/// <summary>
	/// Scene 0's managers without the splash (loaded, then scene 3 replaces the splash before it acts), with the
	/// web probe answered here. Call after setting the backend's handler.
	/// </summary>
	public static UltimateController StartManagers()
	{
		EngineHost.WebHost = WebHost;
		EngineHost.LoadScene(0);
		EngineHost.Step();
		UltimateController uc = MonoSingleton<UltimateController>.Instance;
		uc.roomClass = new List<Room> { new Room { roomId = 1 } };
		uc.playerProfileClass = new PlayerProfile { displayName = "Me", peerId = 1, statistics = new Statistics() };
		return uc;
	}

	/// <summary>
	/// Loads scene 3 (outside a frame: at once, Awake and OnEnable run) and gives its objects what the scene file and
	/// prefabs hold; Start runs in the next frame.
	/// </summary>
	public static InGameController LoadTable()
	{
		EngineHost.LoadScene(3);
		InGameController t = UnityEngine.Object.FindObjectOfType<InGameController>();
		t.CardArray = Deck();
		new GameObject("deckItem").transform.SetParent(t.deckBase.transform);
		Transform skip = Child(t.skipButton.transform, typeof(Button));
		for (int i = 0; i < 4; i++) Child(skip, typeof(CanvasGroup));
		t.canvasScreenSpace.AddComponent<Canvas>();
		t.cardLeftText.AddComponent<TextMesh>();
		foreach (GameObject g in new[] { t.scorePlayer, t.scoreEnemy, t.PlayerNameText, t.PlayerGoldText, t.EnemyNameText, t.EnemyGoldText,
			t.oppoStatsGold, t.oppoStatsName, t.oppoStatsLevel })
			g.AddComponent<Text>();
		foreach (GameObject g in new[] { t.emojiButton, t.endScreenemojiButton, t.oppoStatsAddFriend, t.oppoStatsRemoveFriend,
			t.knockButton, t.ginButton, t.sortButton, t.passButton })
			g.AddComponent<Button>();
		foreach (GameObject g in new[] { t.MyTimer, t.EnemyTimer, t.oppoStatsAvatar }) g.AddComponent<Image>();
		t.oppoStatsFrame.AddComponent<Image>();
		t.oppoStatsCharm.AddComponent<Image>();
		foreach (GameObject g in new[] { t.disconnectPopUp, t.GameEndErrorPopUp }) g.AddComponent<Animator>();
		for (int i = 0; i < 6; i++) t.settingObjects.Add(new GameObject("setting" + i));
		t.oppoStats = Enumerable.Range(0, 6).Select(i => new GameObject("stat" + i).AddComponent<Text>()).ToArray();
		return t;
	}

	static Transform Child(Transform parent, Type component)
	{
		var g = new GameObject("child" + parent.childCount, component);
		g.transform.SetParent(parent);
		return g.transform;
	}

	/// <summary>The SINGLE_PLAYER_FOUND script message: the game the backend made against its bot.</summary>
	public static GSData SinglePlayerFound(int cheatPercent = 0)
	{
		return GSServerStandIn.Data(@"{""@class"":"".ScriptMessage"",""data"":{""action"":""SINGLE_PLAYER_FOUND"",""content"":{""singlePlayerInfo"":{
			""roomId"":""1"",""score"":""50"",""bet"":10,""initialJackpot"":0,
			""player"":{""playerId"":""p1"",""peerId"":1,""displayName"":""Me"",""level"":1,""gold"":1000,""statistics"":{}},
			""bot"":{""playerId"":""bot"",""peerId"":2,""displayName"":""Bot"",""level"":3,""gold"":5000,""cheatPercent"":" + cheatPercent + @",""statistics"":{}}}}}}");
	}

	/// <summary>A request's attribute, as RequestClass sets it on the LogEventRequest.</summary>
	public static string Attr(GSData request, string key) { return request.GetString(key); }

	/// <summary>
	/// A new player at the table: scene 3's Awake asks the backend for a game (SINGLE_PLAYER_REQUEST_2 CreateGame),
	/// the backend answers SINGLE_PLAYER_FOUND and the cards are dealt. other answers the other requests.
	/// </summary>
	public static InGameController NewPlayerGame(Func<string, GSData, string> other = null, int cheatPercent = 0)
	{
		GSServerStandIn.Handler = (type, req) =>
		{
			if (req.GetString("eventKey") == "SINGLE_PLAYER_REQUEST_2" && req.GetString("requestAction") == "CreateGame")
				GSServerStandIn.PushMessage(SinglePlayerFound(cheatPercent));
			string a = other?.Invoke(type, req);
			return GSServerStandIn.Data(a ?? "{\"scriptData\":{}}");
		};
		UltimateController uc = StartManagers();
		uc.isNewPlayer = true;
		uc.newPlayerLock = true;
		InGameController t = LoadTable();
		EngineHost.RunUntil(() => uc.myCards.Count == 10 && uc.enemyCard.Count == 10, 300);
		return t;
	}

	/// <summary>What the engine does when the pointer presses, drags or releases over a card's collider.</summary>
	public static void Mouse(Component target, string message)
	{
		target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
	}
}
