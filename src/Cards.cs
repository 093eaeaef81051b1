using System.Collections.Generic;
using UnityEngine;
using GameSparks.RT;

/// <summary>
/// Sits on every card prefab. Its values say which card it is: suit (sinek, karo, kupa, maça),
/// value (points, 10 for a figure), value2 (rank, Ace 1 to King 13), sortValue (hand order) and
/// the server's cardId. basePos and baseRotation are the hand slot the card goes back to. A hand
/// card is dragged to another slot, or out of the hand, which discards it; the top card of the
/// pile, or the face-up card of the deal, is taken by touching it.
/// </summary>
public class Cards : MonoBehaviour
{
    public delegate void MakeEnemyMove(bool fl, bool s);
    /// <summary>
    /// Raised after the player's discard in a game against the computer; the table gives the
    /// computer its turn (MakeEnemyDraw).
    /// </summary>
    public static event MakeEnemyMove makeEnemyMove;

    public string suit;
    public int value;
    public int value2;
    public int sortValue;
    public int cardId;

    public Vector3 basePos;
    public Vector3 baseRotation;

    public bool _isTouched;
    public bool notTouchable;
    public bool notDrawable;
    public GameObject touchedObject;

    /// <summary>
    /// A card dropped above this height has left the hand, whose slots lie below -2.2.
    /// </summary>
    const float handTop = -1f;

    /// <summary>
    /// Draws the card's first child at order, its second at order + 1 and the others (the set
    /// marks) at order + 2, so each card keeps three steps of its own.
    /// </summary>
    public void IncreasesortingOrder(int order)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Renderer childRenderer = transform.GetChild(i).GetComponent<Renderer>();
            if (childRenderer != null)
                childRenderer.sortingOrder = order + (i < 2 ? i : 2);
        }
    }

    public void HandleUserReportLogs(int index)
    {
        Debug.Log("Card " + index + ": " + suit + " " + value2 + " - Id: " + cardId + " - Tag: " + tag + " - Collider: " + GetComponent<Collider2D>().enabled + " - Touched: " + _isTouched + " - NotTouchable: " + notTouchable + " - Pos: " + transform.localPosition);
    }

    void OnMouseDown()
    {
        UltimateController ultimateController = MonoSingleton<UltimateController>.Instance;
        if (ultimateController == null || ultimateController.holdingCard || notTouchable || !GetComponent<Collider2D>().enabled)
            return;

        if (tag == "OnPile" || tag == "FirstCard")
        {
            TakeFromPile();
        }
        else if (tag == "OnHand" && ultimateController.myCards.Contains(gameObject) && ultimateController.gameState < 5)
        {
            _isTouched = true;
            touchedObject = gameObject;
            tag = "Moving";
            ultimateController.holdingCard = true;
            // Drawn above the hand while it is carried.
            IncreasesortingOrder(1003);
        }
    }

    void OnMouseDrag()
    {
        if (!_isTouched)
            return;
        Vector3 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(pointer.x, pointer.y, transform.position.z);
    }

    void OnMouseUp()
    {
        // A wait or a resync may already have sent the card back (CheckHoldingCard).
        if (!_isTouched)
            return;
        _isTouched = false;
        touchedObject = null;
        tag = "OnHand";
        MonoSingleton<UltimateController>.Instance.holdingCard = false;

        if (transform.localPosition.y > handTop && MonoSingleton<UltimateController>.Instance.gameState == 3 && MonoSingleton<UltimateController>.Instance.myCards.Count == 11)
            Discard();
        else
            DropInHand();
    }

    /// <summary>
    /// Puts the card back into the hand at the slot its x has reached, and the hand is laid out
    /// and scored again.
    /// </summary>
    void DropInHand()
    {
        List<GameObject> hand = MonoSingleton<UltimateController>.Instance.myCards;
        if (!hand.Remove(gameObject))
            return;
        int index = 0;
        for (int i = 0; i < hand.Count; i++)
        {
            if (hand[i].transform.localPosition.x < transform.localPosition.x)
                index++;
        }
        hand.Insert(index, gameObject);

        InGameController inGameController = FindObjectOfType<InGameController>();
        inGameController.HandChanged();
        inGameController.CheckScore(MonoSingleton<UltimateController>.Instance.score);
    }

    /// <summary>
    /// Takes the card out of the hand and lays it on the pile; the turn passes. Against the
    /// computer makeEnemyMove gives it its turn; in a realtime game the discard goes to the server,
    /// which answers with 104.
    /// </summary>
    public void Discard()
    {
        UltimateController ultimateController = MonoSingleton<UltimateController>.Instance;
        InGameController inGameController = FindObjectOfType<InGameController>();
        Debug.Log("discard: " + suit + " " + value2);

        inGameController.CloseMiddleButtonAnims();
        ultimateController.gameState = 4;
        _isTouched = false;
        touchedObject = null;
        GetComponent<Collider2D>().enabled = false;
        tag = "OnPile";
        IncreasesortingOrder(ultimateController.cardSortingOrder);
        ultimateController.cardSortingOrder += 3;
        ultimateController.myCards.Remove(gameObject);
        ultimateController.discards.Add(gameObject);

        transform.localPosition = new Vector3(4.65f, 1.31f, transform.localPosition.z);
        transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(-39, -9));
        transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        inGameController.soundManager.Play(audioSources.draw);
        inGameController.HandChanged();

        if (ultimateController.noServerGame)
        {
            if (makeEnemyMove != null)
                makeEnemyMove(false, false);
        }
        else
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, ultimateController.playerProfileClass.peerId);
                data.SetString(2, FSerializer.ToJson(inGameController.ClientCardToServerCard(this)));
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(204, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { ultimateController.playerProfileClass.peerId });
                Debug.Log("discard message is sent");
            }
        }
    }

    /// <summary>
    /// Takes this card, the top of the pile, into the hand while the player may draw: the face-up
    /// card instead of passing (states 0 and 1) or the draw of his turn (state 2). Against the
    /// computer the table moves it at once; in a realtime game the server is asked.
    /// </summary>
    public void TakeFromPile()
    {
        UltimateController ultimateController = MonoSingleton<UltimateController>.Instance;
        int state = ultimateController.gameState;
        if (!PileNewCard.flag || notDrawable || state < 0 || state > 2 || ultimateController.myCards.Count != 10
            || ultimateController.discards.Count == 0 || ultimateController.discards[ultimateController.discards.Count - 1] != gameObject)
            return;

        PileNewCard.flag = false;
        Debug.Log("pile draw: " + suit + " " + value2);
        InGameController inGameController = FindObjectOfType<InGameController>();
        if (ultimateController.noServerGame)
        {
            // Taking the face-up card closes the pass button.
            inGameController.CheckScore(-1, state != 2);
            inGameController.DrawCard(inGameController.ClientCardToServerCard(this), (int)cardPlace.discard);
        }
        else
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, (int)cardPlace.discard);
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(203, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { ultimateController.playerProfileClass.peerId });
                Debug.Log("draw message is sent");
            }
        }
    }
}
