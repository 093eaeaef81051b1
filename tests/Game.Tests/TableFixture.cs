using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The table tests' shared steps through the program: the engine's touch on a card, a game against the computer
/// left mid-game (playerInfo.dat as UltimateController.Save writes it) and the start that takes the player back to it.
/// </summary>
public abstract class TableFixture : GameTest
{
	public static readonly string[] Suits = { "sinek", "karo", "kupa", "maça" };

	protected static UltimateController Uc => UltimateController.Instance;

	/// <summary>A card by its Cards values, as the tests name it: "karo 7".</summary>
	protected static string Name(GameObject card)
	{
		Cards c = card.GetComponent<Cards>();
		return c.suit + " " + c.value2;
	}

	/// <summary>What the engine does when the pointer presses, drags or releases over a card's collider.</summary>
	protected static void Mouse(Component target, string message)
	{
		target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
	}

	/// <summary>The player drags a hand card to a point of the table (world units) and lets it go.</summary>
	protected static void DragTo(GameObject card, Vector3 world)
	{
		Cards c = card.GetComponent<Cards>();
		Mouse(c, "OnMouseDown");
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		Mouse(c, "OnMouseDrag");
		Mouse(c, "OnMouseUp");
	}

	/// <summary>Runs frames until the hand's cards have reached their slots and can be touched again.</summary>
	protected static void Settle()
	{
		EngineHost.RunUntil(() => Uc.myCards.All(c => c.tag == "OnHand"), 120);
	}

	/// <summary>The backend's game against its bot, to 50 points for a bet of 10.</summary>
	protected const string SinglePlayer = "{'roomId':'1','score':'50','bet':10,'initialJackpot':0,"
		+ "'player':{'playerId':'p1','peerId':1,'displayName':'Ann Lee','level':3,'gold':800,'statistics':{}},"
		+ "'bot':{'playerId':'bot','peerId':2,'displayName':'Bot','level':3,'gold':5000,'cheatPercent':0,'statistics':{}}}";

	static CardSaveInfo Saved(string card)
	{
		string[] p = card.Split(' ');
		int suit = Array.IndexOf(Suits, p[0]) + 1, rank = int.Parse(p[1]);
		return new CardSaveInfo(Math.Min(rank, 10), (suit - 1) * 13 + rank, rank * 10 + suit, rank, p[0]);
	}

	/// <summary>
	/// playerInfo.dat of a player who has played before, as UltimateController.Save leaves it when a game against the
	/// computer is left just now in state gameState: the hands, the pile (last = top) and the deck still to deal.
	/// </summary>
	protected static void WriteSave(int gameState, string[] mine, string[] computer, string[] pile, string[] deck)
	{
		var dealt = mine.Concat(computer).Concat(pile).ToList();
		var save = new NoServerSaveData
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
			singlePlayerClass = FSerializer.FromJson<SinglePlayer>(SinglePlayer.Replace('\'', '"')),
			packet103 = new PacketManager103()
		};
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", "{\"isFirstGame\":true,\"isPrivacyShowed\":true,\"sessionCount\":2,"
			+ "\"resumeGame\":true,\"time\":\"" + DateTime.Now.ToString("o") + "\",\"noServerDataString\":" + FSerializer.ToJson(FSerializer.ToJson(save)) + "}");
	}

	/// <summary>
	/// The start with a game left in playerInfo.dat: scene 0, the guest button, the device login finds the saved
	/// game (noServerCountinue) and the menu takes the player straight back to the table, where it resumes.
	/// </summary>
	protected static InGameController Resume()
	{
		ToLogin().DeviceLogin();
		Assert.True(EngineHost.RunUntil(() => ActiveScene == 3 && Uc.myCards.Count > 0, 120));
		EngineHost.Step();
		return UnityEngine.Object.FindObjectOfType<InGameController>();
	}

	/// <summary>A saved game (see WriteSave), resumed through the start with the player's backend.</summary>
	protected InGameController ResumedGame(int gameState, string[] mine, string[] computer, string[] pile, string[] deck)
	{
		WriteSave(gameState, mine, computer, pile, deck);
		PlayerBackend();
		return Resume();
	}
}
