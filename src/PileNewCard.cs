using UnityEngine;
using GameSparks.RT;

/// <summary>
/// The deck of new cards. A touch on it in the player's draw turn draws the next card: in a game
/// against the computer through drawCardNoServer, which the table answers with DrawCardNoServer;
/// in a realtime game by asking the server, which answers with the card (Listener, 103).
/// </summary>
public class PileNewCard : MonoBehaviour
{
    public delegate void DrawCardNoServer(bool checkScore);
    public static event DrawCardNoServer drawCardNoServer;

    /// <summary>
    /// True while the player may draw. A draw from the deck or the pile clears it; it comes back
    /// once the draw has moved the game past the draw states, and at every new round.
    /// </summary>
    public static bool flag = true;

    void Update()
    {
        if (!flag && MonoSingleton<UltimateController>.Instance != null && MonoSingleton<UltimateController>.Instance.gameState > 2)
            flag = true;
    }

    void OnMouseDown()
    {
        DrawFromDeck();
    }

    /// <summary>
    /// Draws the next card of the deck, while the player holds ten cards in his draw turn.
    /// </summary>
    public void DrawFromDeck()
    {
        UltimateController ultimateController = MonoSingleton<UltimateController>.Instance;
        if (!flag || ultimateController.holdingCard || ultimateController.gameState != 2 || ultimateController.myCards.Count != 10)
            return;

        flag = false;
        Debug.Log("deck draw");
        if (ultimateController.noServerGame)
        {
            if (drawCardNoServer != null)
                drawCardNoServer(true);
        }
        else
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, (int)cardPlace.deck);
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(203, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { ultimateController.playerProfileClass.peerId });
                Debug.Log("draw message is sent");
            }
        }
    }
}
