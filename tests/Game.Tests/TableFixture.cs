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


	/// <summary>The connectivity probe of RequestClass (http://google.com) answered on this machine.</summary>
	public static string WebHost => GameTest.LocalWeb;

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
	/// From now on every load of scene 3 gives its objects, before their Awake, what the scene file and the prefabs
	/// hold beyond blank placeholders: the 52 cards in CardArray, deckBase's child, the skip button's children, and
	/// the Text/Button/Image/Animator/TextMesh/Canvas components the table reads.
	/// </summary>
	public static void TableScene()
	{
		EngineHost.SceneFilled = index =>
		{
			if (index != 3) return;
			InGameController t = UnityEngine.Object.FindObjectOfType<InGameController>();
			t.CardArray = Deck();
			new GameObject("deckItem").transform.SetParent(t.deckBase.transform);
			Transform skip = Child(t.skipButton.transform, typeof(Button));
			for (int i = 0; i < 4; i++) Child(skip, typeof(CanvasGroup));
			t.canvasScreenSpace.AddComponent<Canvas>();
			t.cardLeftText.AddComponent<TextMesh>();
			t.LineMe.AddComponent<SpriteRenderer>();
			t.LineEnemy.AddComponent<SpriteRenderer>();
			foreach (GameObject g in new[] { t.scorePlayer, t.scoreEnemy, t.PlayerNameText, t.PlayerGoldText, t.EnemyNameText, t.EnemyGoldText,
				t.oppoStatsGold, t.oppoStatsName, t.oppoStatsLevel, t.setText, t.setTextEnemy, t.deadwoodText, t.deadwoodTextEnemy })
				g.AddComponent<Text>();
			foreach (GameObject g in new[] { t.emojiButton, t.endScreenemojiButton, t.oppoStatsAddFriend, t.oppoStatsRemoveFriend,
				t.knockButton, t.ginButton, t.sortButton, t.passButton })
				g.AddComponent<Button>();
			foreach (GameObject g in new[] { t.MyTimer, t.EnemyTimer, t.oppoStatsAvatar, t.oppoStatsFrame, t.oppoStatsCharm }) g.AddComponent<Image>();
			foreach (GameObject g in new[] { t.deckBase, t.disconnectPopUp, t.GameEndErrorPopUp, t.endScreenRounds, t.endScreenCanvas2, t.emojiEnemyEndGame,
				t.emojiEnemyEndGame2, t.emojiPlayerEndGame2, t.emojiPlayerEndGame })
				g.AddComponent<Animator>();
			for (int i = 0; i < 6; i++) t.settingObjects.Add(new GameObject("setting" + i));
			t.GameEndErrorPopUp.SetActive(false);
			t.notifPopUp.AddComponent<Animator>();
			Child(t.notifPopUp.transform, typeof(Text));
			Child(t.notifPopUp.transform, typeof(Text));
			t.oppoStats = Enumerable.Range(0, 6).Select(i => new GameObject("stat" + i).AddComponent<Text>()).ToArray();
		};
	}

	/// <summary>Loads scene 3 (outside a frame: at once, with TableScene's objects); Start runs in the next frame.</summary>
	public static InGameController LoadTable()
	{
		TableScene();
		EngineHost.LoadScene(3);
		return UnityEngine.Object.FindObjectOfType<InGameController>();
	}

	static Transform Child(Transform parent, Type component)
	{
		var g = new GameObject("child" + parent.childCount, component);
		g.transform.SetParent(parent);
		return g.transform;
	}

	/// <summary>The game the backend makes against its bot (SinglePlayer), to play to 50 points for a bet of 10.</summary>
	public static string SinglePlayerJson(int cheatPercent = 0)
	{
		return @"{""roomId"":""1"",""score"":""50"",""bet"":10,""initialJackpot"":0,
			""player"":{""playerId"":""p1"",""peerId"":1,""displayName"":""Me"",""level"":1,""gold"":1000,""statistics"":{}},
			""bot"":{""playerId"":""bot"",""peerId"":2,""displayName"":""Bot"",""level"":3,""gold"":5000,""cheatPercent"":" + cheatPercent + @",""statistics"":{}}}";
	}

	/// <summary>The SINGLE_PLAYER_FOUND script message: the game the backend made against its bot.</summary>
	public static GSData SinglePlayerFound(int cheatPercent = 0)
	{
		return GSServerStandIn.Data(@"{""@class"":"".ScriptMessage"",""data"":{""action"":""SINGLE_PLAYER_FOUND"",""content"":{""singlePlayerInfo"":"
			+ SinglePlayerJson(cheatPercent) + "}}}");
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
		EngineHost.RunUntil(() => uc.myCards.Count == 10 && uc.enemyCard.Count + uc.discards.Count == 11, 300);
		return t;
	}

	/// <summary>What the engine does when the pointer presses, drags or releases over a card's collider.</summary>
	public static void Mouse(Component target, string message)
	{
		target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
	}

	public static CardSaveInfo Saved(string card)
	{
		Cards c = Prefab(card).GetComponent<Cards>();
		return new CardSaveInfo(c.value, c.cardId, c.sortValue, c.value2, c.suit);
	}

	/// <summary>
	/// A game against the computer as UltimateController.Save keeps it: the hands, the pile (last = top) and the
	/// deck still to deal, in state gameState.
	/// </summary>
	public static NoServerSaveData Save(int gameState, string[] mine, string[] computer, string[] pile, string[] deck)
	{
		var dealt = mine.Concat(computer).Concat(pile).ToList();
		return new NoServerSaveData
		{
			gameState = gameState,
			myCards = mine.Select(Saved).ToList(),
			enemyCard = computer.Select(Saved).ToList(),
			discards = pile.Select(Saved).ToList(),
			CardArrayShuffle = dealt.Concat(deck).Select(Saved).ToList(),
			cardArrayIndex = dealt.Count,
			cardLeftNumber = deck.Length,
			cardSortingOrder = 3 + 3 * pile.Length,
			bet = 10,
			singlePlayerClass = FSerializer.FromJson<SinglePlayer>(SinglePlayerJson()),
			packet103 = new PacketManager103()
		};
	}

	/// <summary>Writes playerInfo.dat as UltimateController.Save leaves it when the game is left mid-game.</summary>
	public static void WriteSave(NoServerSaveData save)
	{
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		string json = "{\"resumeGame\":true,\"time\":" + "\"" + DateTime.Now.ToString("o") + "\"," + "\"noServerDataString\":" + FSerializer.ToJson(FSerializer.ToJson(save)) + "}";
		System.IO.File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", json);
	}

	/// <summary>
	/// The start after a game was left: the managers load playerInfo.dat, the device login finds the saved game
	/// (noServerCountinue), and the menu takes the player straight back to the table, where it resumes.
	/// </summary>
	public static InGameController ResumeSavedGame(Func<string, GSData, string> other = null)
	{
		GSServerStandIn.Handler = (type, req) =>
		{
			string a = other?.Invoke(type, req);
			if (a == null && type == "DeviceAuthenticationRequest") a = "{\"userId\":\"p1\",\"scriptData\":{\"extra\":{\"appRateBonus\":0}}}";
			return GSServerStandIn.Data(a ?? "{\"scriptData\":{}}");
		};
		UltimateController uc = StartManagers();
		MonoSingleton<GSHelper>.Instance.DeviceLogin(() => { });
		EngineHost.RunUntil(() => uc.noServerCountinue, 30);
		InGameController t = LoadTable();
		EngineHost.Step();
		return t;
	}

	/// <summary>A saved game, resumed: see Save and ResumeSavedGame.</summary>
	public static InGameController ResumedGame(int gameState, string[] mine, string[] computer, string[] pile, string[] deck, Func<string, GSData, string> other = null)
	{
		WriteSave(Save(gameState, mine, computer, pile, deck));
		return ResumeSavedGame(other);
	}

	/// <summary>The player drags a hand card to a point of the table (world units) and lets it go.</summary>
	public static void DragTo(GameObject card, Vector3 world)
	{
		Cards c = card.GetComponent<Cards>();
		Mouse(c, "OnMouseDown");
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		Mouse(c, "OnMouseDrag");
		Mouse(c, "OnMouseUp");
	}

	/// <summary>
	/// The app is closed and started again on this machine: everything goes as before each test (GameTest's fresh
	/// start), except the data folder, and so playerInfo.dat, which stays.
	/// </summary>
	public static void NextStart()
	{
		string data = EngineHost.DataPath;
		new Restart();
		EngineHost.DataPath = data;
	}

	sealed class Restart : GameTest { }

	/// <summary>Runs frames until the hand's cards have reached their slots and can be touched again.</summary>
	public static void Settle()
	{
		UltimateController uc = MonoSingleton<UltimateController>.Instance;
		EngineHost.RunUntil(() => uc.myCards.All(c => c.tag == "OnHand"), 120);
	}
}
