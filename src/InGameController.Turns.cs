/*
 * Runs the turns of a two-player card game with knock and gin. It draws cards from the deck or the
 * pile, discards them (either confirmed by the server or forced), mirrors the opponent's draw and
 * discard, and rebuilds the table when a server snapshot disagrees with it. Every handler works on
 * lists shared through UltimateController.Instance (myCards, discards, deadwoods, enemyCard) and
 * on its integer gameState. Update reads gameState each frame to toggle the pass button, the deck
 * collider and the turn indicators, and to trigger card-count repair. A local draw leaves
 * gameState at 3 with eleven cards. Discards and the opponent's draw move it to 4, and the
 * opponent's discard hands it back at 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GameSparks.RT;
using GameSparks.Core;
using DG.Tweening;
using System.Collections;
using System;

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Adds the drawn card to the local hand. From the deck it instantiates a new prefab; from any
    /// other cardDrawPlace value it reclaims the top pile object. Both paths place the card in slot
    /// 10 of the eleven-slot layout, re-base the first ten cards, set gameState 3 and drawFlag,
    /// then rescore. lastPlay only supplies the card's identity.
    /// </summary>
    public void DrawCard(CardInfo lastPlay, int cardDrawPlace = (int)cardPlace.deck)
    {
        Debug.Log("draw card in game with drawPlace: " + cardDrawPlace + " and with cardCount: " + UltimateController.Instance.myCards.Count);
        if(cardDrawPlace == (int)cardPlace.deck)
        {

            // Invoke schedules AnimCancel by its method name, so renaming that method breaks this
            // call without a compile error.
            Invoke("AnimCancel", .3f);

            soundManager.Play(audioSources.draw);

            // The deck sits at the left; EnemyDrawCard spawns its card back at this same position
            // and 24 degree tilt.
            Vector3 rPosition = new Vector3(-4.65f, .7f, 0f);
            GameObject card = Instantiate(CardArray[ServerCardToIndex(lastPlay)], rPosition, Quaternion.identity);
            card.transform.eulerAngles = new Vector3(0f, 0f, 24f);

            // The scale tweens from its current x value to 0.7 over half a second with cubic
            // ease-out; the callback writes x and y and keeps z at 1.
            StartCoroutine(Animating.Interpolate(card.transform.localScale.x, .7f, .5f, val =>
            {
                card.transform.localScale = new Vector3(val, val, 1f);
                return AnimationState.Play;
            }, EaseType.EaseOutCubic)
            );

            card.GetComponent<Cards>().cardId = lastPlay.cardId;
            card.GetComponent<BoxCollider2D>().enabled = false;
            card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, -1.1f);
            card.GetComponent<Cards>().basePos = cardPositions11[10];
            card.GetComponent<Cards>().baseRotation = cardRotations11[10];
            // Sorting order 33 matches what GameSynchCor gives slot 10 (3 * 10 + 3), so the new
            // card stacks above the ten hand cards.
            card.GetComponent<Cards>().IncreasesortingOrder(33);
            UltimateController.Instance.myCards.Add(card);
            // The deck count drops only on this branch; a pile draw leaves it unchanged.
            UltimateController.Instance.cardLeftNumber--;
            cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();

            // When BEKLE is set, the move starts with false as its fifth argument; otherwise it
            // passes network: true.
            if (UltimateController.Instance.BEKLE)
                StartCoroutine(MoveRotate(card, cardPositions11[10], cardRotations11[10], "OnHand", false, toMouse: false));
            else
                StartCoroutine(MoveRotate(card, cardPositions11[10], cardRotations11[10], "OnHand", network: true, toMouse: false));

            // Requires at least ten entries in myCards after the Add. The first ten cards move
            // from the ten-slot layout onto slots 0 to 9 of the eleven-slot arrays.
            for(int i=0;i<10;i++)
            {
                UltimateController.Instance.myCards[i].GetComponent<Cards>().basePos = cardPositions11[i];
                UltimateController.Instance.myCards[i].GetComponent<Cards>().baseRotation = cardRotations11[i];
            }

            // Called only after every basePos and baseRotation has been reassigned.
            GoCardPlacesFast(true);

            // In state 3, Update keeps the knock and gin buttons allowed and expects exactly
            // eleven cards, calling FixCardCountProblem(true) otherwise.
            UltimateController.Instance.gameState = 3;
            // The next Update pass that has inGameBugflag set clears this flag instead of
            // refreshing the set markers.
            drawFlag = true;
        }
        else
        {
            soundManager.Play(audioSources.draw);

            // The top pile card is the last entry of discards; an empty pile throws here. The
            // existing object is reused, so nothing is instantiated.
            GameObject card = UltimateController.Instance.discards[UltimateController.Instance.discards.Count - 1];
            UltimateController.Instance.discards.Remove(card);

            // The identity comes from the server message, not from the reclaimed pile object.
            card.GetComponent<Cards>().cardId = lastPlay.cardId;
            card.GetComponent<BoxCollider2D>().enabled = false;
            card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, -1.1f);
            card.GetComponent<Cards>().basePos = cardPositions11[10];
            card.GetComponent<Cards>().baseRotation = cardRotations11[10];
            card.GetComponent<Cards>().IncreasesortingOrder(33);

            StartCoroutine(Animating.Interpolate(card.transform.localScale.x, .7f, .5f, val =>
            {
                card.transform.localScale = new Vector3(val, val, 1f);
                return AnimationState.Play;
            }, EaseType.EaseOutCubic)
            );

            UltimateController.Instance.myCards.Add(card);

            if (UltimateController.Instance.BEKLE)
                StartCoroutine(MoveRotate(card, cardPositions11[10], cardRotations11[10], "OnHand", false, toMouse: false));
            else
                StartCoroutine(MoveRotate(card, cardPositions11[10], cardRotations11[10], "OnHand", network: true, toMouse: false));

            for (int i = 0; i < 10; i++)
            {
                UltimateController.Instance.myCards[i].GetComponent<Cards>().basePos = cardPositions11[i];
                UltimateController.Instance.myCards[i].GetComponent<Cards>().baseRotation = cardRotations11[i];
            }

            GoCardPlacesFast(true);

            UltimateController.Instance.gameState = 3;
            drawFlag = true;
        }

        // Both branches rescore afterwards; -1 is the same oldScore default that CheckScore uses.
        CalculateScore();
        CalculateDeadwoodScore();
        CheckKnock(-1);
    }

    /// <summary>
    /// Applies a server-confirmed discard of one of the local player's cards. Nothing happens when
    /// lastPlay is null. With exactly eleven cards it looks the card up by rank and suit, sends it
    /// to the pile, releases the server wait and moves to gameState 4, even when no match is found.
    /// </summary>
    public void DiscardCard(CardInfo lastPlay)
    {
        int _cardCount = UltimateController.Instance.myCards.Count;
        Debug.Log("discard in game with cardCount: " + _cardCount);

        if (lastPlay != null)
        {
            // A wrong count returns after releasing the wait, without touching gameState, so
            // Update's count repair may take over while the state is still 3.
            if (_cardCount != 11)
            {
                Debug.LogError("Mycard count: " + UltimateController.Instance.myCards.Count + " and discard card message is here");
                NoMoreWaitServer(true);
                return;
            }
            int i;
            int _discardIndex = -1;
            // Server suits map 1 to sinek, 2 to karo, 3 to kupa and 4 to maça; rank is compared
            // against value2. For example, rank 12 with suit 3 matches a card whose value2 is 12
            // and suit is kupa. The scan never breaks, so with duplicates the last match wins.
            for (i = 0; i < _cardCount; i++)
            {
                if (UltimateController.Instance.myCards[i].GetComponent<Cards>().value2 == lastPlay.rank)
                {
                    if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "karo" && lastPlay.suit == 2)
                        _discardIndex = i;
                    else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "maça" && lastPlay.suit == 4)
                        _discardIndex = i;
                    else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "kupa" && lastPlay.suit == 3)
                        _discardIndex = i;
                    else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "sinek" && lastPlay.suit == 1)
                        _discardIndex = i;
                    else
                        continue;
                }
            }
            if (_discardIndex != -1)
            {
                // A disabled Collider2D no longer receives mouse or raycast hits, and the OnPile
                // tag marks the card as pile-owned before it starts moving.
                UltimateController.Instance.myCards[_discardIndex].GetComponent<Collider2D>().enabled = false;
                UltimateController.Instance.myCards[_discardIndex].tag = "OnPile";
                // The shared counter steps by 3 per discard, the same step Update uses when it
                // restacks the pile from the top down.
                UltimateController.Instance.myCards[_discardIndex].GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
                UltimateController.Instance.cardSortingOrder += 3;
                GameObject t = UltimateController.Instance.myCards[_discardIndex];
                // Set true here before the move starts; nothing in this file clears it.
                UltimateController.Instance.waitForAnim = true;
                UltimateController.Instance.discards.Add(t);
                // The card joins discards and leaves myCards before the coroutine starts, so
                // _discardIndex is the index the card had before removal.
                UltimateController.Instance.myCards.Remove(t);

                // The pile target at x 4.65 mirrors the deck at x -4.65. The integer overload of
                // Random.Range excludes its upper bound, so the tilt is a whole number from -39 to
                // -10 degrees.
                StartCoroutine(MoveRotateDelete(_discardIndex, t, new Vector3(4.65f, 1.31f, 0f), new Vector3(0f, 0f, UnityEngine.Random.Range(-39, -9)), true));

                soundManager.Play(audioSources.draw);
                Debug.Log("last play is in my list: " + lastPlay.suit + " - " + lastPlay.rank);
            }
            else
            {
                Debug.Log("last play is NOT in my list: " + lastPlay.suit + " - " + lastPlay.rank);
            }

            NoMoreWaitServer(true);

            // oldState is kept in step on both this controller and UltimateController.
            oldState = 4;
            UltimateController.Instance.oldState = 4;
            UltimateController.Instance.gameState = 4;
            // Cleared at the turn handoff; EnemyDrawCard sets it back to true.
            UltimateController.Instance.hasOpponentDrewCard = false;
        }
    }

    /// <summary>
    /// Discards on the player's behalf, for example when time runs out. A random deadwood card is
    /// chosen first, and a random hand card only if no deadwood card is free of a drag (Moving).
    /// </summary>
    public void ForcedDiscard()
    {
        Debug.Log("forced discard in game with cardCount: " + UltimateController.Instance.myCards.Count);

        // Knock and gin are checked separately here, so both exit animations can play.
        // CloseMiddleButtonAnims, called later, plays at most one.
        if (knockButton.activeSelf)
            MiddleButtonAnim.Play("KnockGo");
        if (ginButton.activeSelf)
            MiddleButtonAnim.Play("GinGo");

        int _index = 0;
        // Exists guards the retry loop below: without at least one deadwood card not tagged
        // Moving, that loop would never end. An empty deadwoods list also takes the else branch.
        if (UltimateController.Instance.deadwoods.Exists(c => c.tag != "Moving"))
        {
            int deadwoodIndex = UnityEngine.Random.Range(0, UltimateController.Instance.deadwoods.Count);
            // Cards tagged Moving are skipped so a card in mid-animation is never picked.
            while (UltimateController.Instance.deadwoods[deadwoodIndex].tag == "Moving")
            {
                deadwoodIndex = UnityEngine.Random.Range(0, UltimateController.Instance.deadwoods.Count);
            }
            // The chosen deadwood object is mapped back to its index in myCards; if it is not
            // found, _index stays 0 and the first hand card is discarded.
            int _cardCount = UltimateController.Instance.myCards.Count;
            for (int i = 0; i < _cardCount; i++)
            {
                if (UltimateController.Instance.myCards[i] == UltimateController.Instance.deadwoods[deadwoodIndex])
                    _index = i;
            }
        }
        else
        {
            // Relies on at least one hand card not tagged Moving.
            _index = UnityEngine.Random.Range(0, UltimateController.Instance.myCards.Count);
            while (UltimateController.Instance.myCards[_index].tag == "Moving")
            {
                _index = UnityEngine.Random.Range(0, UltimateController.Instance.myCards.Count);
            }
        }

        soundManager.Play(audioSources.draw);
        CloseMiddleButtonAnims();

        // The state moves to 4 before the message is sent and before the card leaves the hand.
        UltimateController.Instance.gameState = 4;
        if (!UltimateController.Instance.noServerGame)
        {
            // Message code 2004 is sent reliably. Field 1 holds the local peerId and field 2 holds
            // the card serialized to JSON. The target array contains only the local peerId.
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, UltimateController.Instance.playerProfileClass.peerId);
                data.SetString(2, FSerializer.ToJson(ClientCardToServerCard(UltimateController.Instance.myCards[_index].GetComponent<Cards>())));
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(2004, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
            }
            Debug.Log("04 sent");
        }
        UltimateController.Instance.myCards[_index].GetComponent<Collider2D>().enabled = false;
        UltimateController.Instance.myCards[_index].tag = "OnPile";
        UltimateController.Instance.myCards[_index].GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
        UltimateController.Instance.cardSortingOrder += 3;
        GameObject t = UltimateController.Instance.myCards[_index];
        UltimateController.Instance.waitForAnim = true;
        UltimateController.Instance.discards.Add(t);
        UltimateController.Instance.myCards.Remove(t);

        // network: false is passed here, whereas DiscardCard passes true; the server was already
        // messaged above when not offline.
        StartCoroutine(MoveRotateDelete(_index, t, new Vector3(4.65f, 1.31f, 0f), new Vector3(0f, 0f, UnityEngine.Random.Range(-39, -9)), network: false));
    }

    /// <summary>
    /// Shows the opponent's discard. A new face-up card is created at the opponent's hand position
    /// (0, 7), shrunk toward 0.5 rather than the 0.7 used elsewhere, and flown to the pile at z
    /// -10. It joins discards at once, while it is still moving. gameState 2 then lets Update
    /// enable the deck collider and both turn indicators for the local draw.
    /// </summary>
    public void EnemyDiscardCard(CardInfo lastPlay)
    {
        Debug.Log("enemy discard in game");
        NoMoreWaitServer(true);
        Vector3 cardPosition = new Vector3(0f, 7f, 0f);

        GameObject card = Instantiate(CardArray[ServerCardToIndex(lastPlay)], cardPosition, Quaternion.identity);

        StartCoroutine(Animating.Interpolate(card.transform.localScale.x, .5f, .5f, val =>
        {
            card.transform.localScale = new Vector3(val, val, 1f);
            return AnimationState.Play;
        }, EaseType.EaseOutCubic)
        );

        card.GetComponent<Cards>().cardId = lastPlay.cardId;
        card.GetComponent<Collider2D>().enabled = false;
        card.tag = "OnPile";

        StartCoroutine(MoveRotateEnemyDiscard(card, new Vector3(4.65f, 1.31f, -10f), new Vector3(0f, 0f, UnityEngine.Random.Range(-39, -9)), "OnPile", false));
        UltimateController.Instance.discards.Add(card);
        UltimateController.Instance.hasOpponentDrewCard = false;
        UltimateController.Instance.DiscardPlace();
        UltimateController.Instance.gameState = 2;
        soundManager.Play(audioSources.draw);
    }

    /// <summary>
    /// Mirrors the opponent's draw. Opponent hand cards are not kept as objects here; whatever
    /// flies to (0, 7) is destroyed two seconds after the call. Both paths end in gameState 4 with
    /// hasOpponentDrewCard set.
    /// </summary>
    public void EnemyDrawCard(int drawPlace)
    {
        Debug.Log("enemy draw card in game");

        if (drawPlace == (int)cardPlace.discard)
        {
            // Like the local pile draw, this takes the last discards entry and needs a non-empty
            // pile.
            GameObject pileCard = UltimateController.Instance.discards[UltimateController.Instance.discards.Count - 1];
            StartCoroutine(Animating.Interpolate(pileCard.transform.localScale.x, .7f, .5f, val =>
            {
                pileCard.transform.localScale = new Vector3(val, val, 1f);
                return AnimationState.Play;
            }, EaseType.EaseOutCubic)
            );
            UltimateController.Instance.discards.Remove(pileCard);
            StartCoroutine(MoveRotate(pileCard, new Vector3(0f, 7f, 0f), new Vector3(0f, 0f, 0f), "OnEnemy", network: false, toMouse: false));

            Destroy(pileCard, 2f);
        }
        else
        {
            // A deck draw shows only a card back, since the opponent's card stays hidden, and
            // lowers the deck count the same way DrawCard does.
            Vector3 rPosition = new Vector3(-4.65f, .7f, 0f);
            GameObject card = Instantiate(cardBack, rPosition, Quaternion.identity);

            StartCoroutine(Animating.Interpolate(card.transform.localScale.x, .7f, .5f, val =>
            {
                card.transform.localScale = new Vector3(val, val, 1f);
                return AnimationState.Play;
            }, EaseType.EaseOutCubic)
            );

            card.transform.eulerAngles = new Vector3(0f, 0f, 24f);

            StartCoroutine(MoveRotate(card, new Vector3(0f, 7f, 0f), new Vector3(0f, 0f, 0f), "OnEnemy", network: false, toMouse: false));

            Destroy(card, 2f);
            UltimateController.Instance.cardLeftNumber--;
            cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();
        }

        UltimateController.Instance.gameState = 4;
        UltimateController.Instance.hasOpponentDrewCard = true;
        soundManager.Play(audioSources.draw);
    }

    /// <summary>
    /// Checks local state against a server snapshot. The hand must have the same count, and every
    /// local cardId must appear in handCards; order is ignored. The top pile card must then match
    /// lastDiscard. For example, ten local cards against ten server cards with one different id
    /// counts as a mismatch. Only a mismatch starts GameSynchCor.
    /// </summary>
    public void GameSynch(List<CardInfo> handCards, CardInfo lastDiscard)
    {
        bool isNotMatching = false;
        if (UltimateController.Instance.myCards.Count == handCards.Count)
        {
            int _myCardsCount = UltimateController.Instance.myCards.Count;
            int i;
            for (i = 0; i < _myCardsCount; i++)
            {
                if (!Utilities.ContainsCard(handCards, UltimateController.Instance.myCards[i].GetComponent<Cards>().cardId))
                {
                    isNotMatching = true;
                    break;
                }
            }
        }
        else
            isNotMatching = true;

        // A null lastDiscard or suit -1 means the server pile is empty, and then the local pile is
        // not compared at all.
        if (!isNotMatching && lastDiscard != null && lastDiscard.suit != -1)
        {
            if (UltimateController.Instance.discards.Count > 0 && lastDiscard.cardId != UltimateController.Instance.discards[UltimateController.Instance.discards.Count -1].GetComponent<Cards>().cardId)
            {
                isNotMatching = true;
            }
            else
            {
                // A local pile that is empty while the server reports a top card also counts as a
                // mismatch.
                if (UltimateController.Instance.discards.Count == 0 && lastDiscard != null && lastDiscard.suit != -1)
                    isNotMatching = true;
            }
        }

        if (isNotMatching)
        {
            Debug.Log("game synch -- a problem detected");
            StartCoroutine(GameSynchCor(handCards, lastDiscard));
        }
    }

    /// <summary>
    /// Rebuilds the whole table from the snapshot. It waits for any earlier rebuild, logs an
    /// analytics error event, and shows gameIsSynching. After half a second it destroys every
    /// enemy, pile and hand object, then recreates only the top pile card and the hand. gameState
    /// is left as it was.
    /// </summary>
    IEnumerator GameSynchCor(List<CardInfo> handCards, CardInfo lastDiscard)
    {
        // isSynchInProcess makes overlapping mismatches run one after another; it is set right
        // after the wait resumes, in the same frame.
        yield return new WaitUntil(() => !isSynchInProcess);
        googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Error")
                .SetEventAction("GameSynch"));
        isSynchInProcess = true;
        // holdingCard stays true for the whole rebuild and is reset only at the end.
        UltimateController.Instance.holdingCard = true;
        gameIsSynching.SetActive(true);
        CloseMiddleButtonAnims();
        yield return new WaitForSeconds(.5f);
        if (UltimateController.Instance.enemyCard != null)
        {
            for (int i = 0; i < UltimateController.Instance.enemyCard.Count; i++)
            {
                if (UltimateController.Instance.enemyCard[i] != null)
                {
                    Destroy(UltimateController.Instance.enemyCard[i]);
                }
            }
            UltimateController.Instance.enemyCard = new List<GameObject>();
        }
        if (UltimateController.Instance.discards != null)
        {
            for (int i = 0; i < UltimateController.Instance.discards.Count; i++)
            {
                if (UltimateController.Instance.discards[i] != null)
                {
                    Destroy(UltimateController.Instance.discards[i]);
                }
            }
            UltimateController.Instance.discards = new List<GameObject>();
        }
        if (UltimateController.Instance.myCards != null)
        {
            for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            {
                if (UltimateController.Instance.myCards[i] != null)
                {
                    Destroy(UltimateController.Instance.myCards[i]);
                }
            }
            UltimateController.Instance.myCards = new List<GameObject>();
        }

        RemoveCards();

        // No card, or a suit or rank of -1, means the server pile is empty, so no pile card is
        // created.
        if (lastDiscard != null && lastDiscard.suit != -1 && lastDiscard.rank != -1)
        {
            // Only the top pile card is rebuilt, at a fixed -24 degree tilt rather than a random
            // one, so the earlier pile history is gone.
            GameObject pileCard = Instantiate(CardArray[ServerCardToIndex(lastDiscard)]);
            pileCard.GetComponent<Cards>().cardId = lastDiscard.cardId;
            pileCard.tag = "OnPile";
            pileCard.transform.localPosition = new Vector3(4.65f, 1.31f, 0f);
            pileCard.transform.localEulerAngles = new Vector3(0f, 0f, -24f);
            pileCard.GetComponent<Cards>().basePos = new Vector3(4.65f, 1.31f, 0f);
            pileCard.GetComponent<Cards>().baseRotation = new Vector3(0f, 0f, -24f);
            pileCard.GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
            UltimateController.Instance.cardSortingOrder += 3;
            UltimateController.Instance.discards.Add(pileCard);
        }
        // Fewer than ten cards use the ten-slot arrays, and ten or more use the eleven-slot
        // arrays. A ten-card hand fills slots 0 to 9 of cardPositions11, the same slots DrawCard
        // re-bases to. Sorting orders run 3, 6, and so on up to 33 for index 10.
        for (int i = 0; i < handCards.Count; i++)
        {
            if (handCards.Count < 10)
            {
                GameObject temp = Instantiate(CardArray[ServerCardToIndex(handCards[i])]);
                temp.tag = "OnHand";
                temp.transform.localScale = new Vector3(.7f, .7f, 1f);
                temp.transform.localPosition = cardPositions[i];
                temp.transform.localEulerAngles = cardRotations[i];
                temp.GetComponent<Cards>().IncreasesortingOrder(3 * i + 3);
                temp.GetComponent<Cards>().cardId = handCards[i].cardId;
                temp.GetComponent<Cards>().basePos = cardPositions[i];
                temp.GetComponent<Cards>().baseRotation = cardRotations[i];
                UltimateController.Instance.myCards.Add(temp);
            }
            else
            {
                GameObject temp = Instantiate(CardArray[ServerCardToIndex(handCards[i])]);
                temp.tag = "OnHand";
                temp.transform.localScale = new Vector3(.7f, .7f, 1f);
                temp.transform.localPosition = cardPositions11[i];
                temp.transform.localEulerAngles = cardRotations11[i];
                temp.GetComponent<Cards>().IncreasesortingOrder(3 * i + 3);
                temp.GetComponent<Cards>().cardId = handCards[i].cardId;
                temp.GetComponent<Cards>().basePos = cardPositions11[i];
                temp.GetComponent<Cards>().baseRotation = cardRotations11[i];
                UltimateController.Instance.myCards.Add(temp);
            }
        }

        // Sorting runs after every card exists, before holdingCard is released.
        SortButtonPressed();
        UltimateController.Instance.holdingCard = false;
        isSynchInProcess = false;
        gameIsSynching.SetActive(false);
        Debug.Log("game synch -- end, gameState: " + UltimateController.Instance.gameState);
    }

    /// <summary>
    /// Shows the elapsed time since timeOffset as mm:ss, on the fixed timestep. For example, 125.7
    /// s truncates to 125 and reads 02:05. Minutes are not wrapped, so 3700 s reads 61:40.
    /// </summary>
    private void FixedUpdate()
    {
        int seconds = (int)(Time.time - timeOffset) % 60;
        int minutes = (int)(Time.time - timeOffset) / 60;
        string textTime = string.Format("{0:00}:{1:00}", minutes, seconds);
        timeText.text = textTime;
    }

    /// <summary>
    /// Each frame this runs the offline tie check, refreshes the set markers, sets the controls for
    /// gameState, repairs the card count and restacks the pile.
    /// </summary>
    void Update () {
        if (UltimateController.Instance == null)
            return;

        if (UltimateController.Instance.noServerGame)
        {
            // Offline only: once cardArrayIndex passes 51 the round ends in a tie. When gameState
            // is 4 the opponent's cards are searched, otherwise the local hand. Clearing
            // noServerTie makes this happen once.
            if(UltimateController.Instance.cardArrayIndex > 51 && UltimateController.Instance.gameState == 4 && noServerTie)
            {
                // Setting state 7 first takes the table out of the playable states, so later code
                // in this same frame hides the buttons and skips the markers.
                UltimateController.Instance.gameState = 7;
                int _maxCardValue = 0;
                // The highest card is chosen; with equal values the later card wins.
                GameObject card = null;
                for (int i = 0; i < UltimateController.Instance.enemyCard.Count; i++)
                {
                    // For example, values 3, 10 and 10 pick the second 10. An empty list leaves
                    // card null.
                    if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().value >= _maxCardValue)
                    {
                        _maxCardValue = UltimateController.Instance.enemyCard[i].GetComponent<Cards>().value;
                        card = UltimateController.Instance.enemyCard[i];
                    }
                }
                cardToBeDiscarded = ToNoServerCard(card);
                noServerEndResult = gameEnds.Tie;
                NoServerGameEnd();
                noServerTie = false;
            }
            else if(UltimateController.Instance.cardArrayIndex > 51 && noServerTie)
            {
                UltimateController.Instance.gameState = 7;
                int _maxCardValue = 0;
                GameObject card = null;
                for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
                {
                    if (UltimateController.Instance.myCards[i].GetComponent<Cards>().value >= _maxCardValue)
                    {
                        _maxCardValue = UltimateController.Instance.myCards[i].GetComponent<Cards>().value;
                        card = UltimateController.Instance.myCards[i];
                    }
                }
                cardToBeDiscarded = ToNoServerCard(card);
                noServerEndResult = gameEnds.Tie;
                NoServerGameEnd();
                noServerTie = false;
            }
        }

        // Markers refresh only with ten or more cards, outside states 6, EndGame, 7 and 8, and
        // only while inGameBugflag is set. A pending drawFlag skips one pass.
        if (UltimateController.Instance.myCards.Count >= 10)
        {
            if (UltimateController.Instance.gameState != 6 && UltimateController.Instance.gameState != GameStates.EndGame && UltimateController.Instance.gameState != 7 && UltimateController.Instance.gameState != 8)
            {
                if (UltimateController.Instance.inGameBugflag)
                {
                    if (drawFlag)
                    {
                        drawFlag = false;
                    }
                    else
                    {
                        CalculateScore();
                        // setMarker picks which of child objects 4, 5 and 6 is shown: the first
                        // set shows child 4, the second child 5 and the third child 6. Each card
                        // in those sets shows exactly one of the three.
                        int setMarker = 5;
                        for (int i = 0; i < UltimateController.Instance.sets.Count; i++)
                        {
                            for (int j = 0; j < UltimateController.Instance.sets[i].Count; j++)
                            {

                                if (setMarker == 5)
                                {
                                    UltimateController.Instance.sets[i][j].transform.GetChild(4).gameObject.SetActive(true);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(5).gameObject.SetActive(false);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(6).gameObject.SetActive(false);
                                }
                                else if (setMarker == 6)
                                {
                                    UltimateController.Instance.sets[i][j].transform.GetChild(4).gameObject.SetActive(false);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(5).gameObject.SetActive(true);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(6).gameObject.SetActive(false);
                                }
                                else if (setMarker == 7)
                                {
                                    UltimateController.Instance.sets[i][j].transform.GetChild(4).gameObject.SetActive(false);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(5).gameObject.SetActive(false);
                                    UltimateController.Instance.sets[i][j].transform.GetChild(6).gameObject.SetActive(true);
                                }

                            }
                            // setMarker moves on once per set, so a fourth set and any later set
                            // get no marker.
                            setMarker++;
                        }

                        // Deadwood cards and pile cards have all three markers turned off.
                        for (int i = 0; i < UltimateController.Instance.deadwoods.Count; i++)
                        {
                            UltimateController.Instance.deadwoods[i].transform.GetChild(4).gameObject.SetActive(false);
                            UltimateController.Instance.deadwoods[i].transform.GetChild(5).gameObject.SetActive(false);
                            UltimateController.Instance.deadwoods[i].transform.GetChild(6).gameObject.SetActive(false);
                        }

                        for (int i = 0; i < UltimateController.Instance.discards.Count; i++)
                        {
                            UltimateController.Instance.discards[i].transform.GetChild(4).gameObject.SetActive(false);
                            UltimateController.Instance.discards[i].transform.GetChild(5).gameObject.SetActive(false);
                            UltimateController.Instance.discards[i].transform.GetChild(6).gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        // States 0 and 1 show the pass button and only the pile indicator. State 2 enables the
        // deck collider and both indicators. State 3 shows only the pile indicator. States 4 and
        // -1 turn everything off. Any other state also hides gin and knock.
        if (UltimateController.Instance.gameState == 0)
        {
            passButton.SetActive(true);
            deckCollider.enabled = false;
            TurnIndicatorPile.SetActive(true);
            TurnIndicatorDeck.SetActive(false);
        }
        else if (UltimateController.Instance.gameState == 1)
        {
            passButton.SetActive(true);
            deckCollider.enabled = false;
            TurnIndicatorPile.SetActive(true);
            TurnIndicatorDeck.SetActive(false);
        }
        else if (UltimateController.Instance.gameState == 2)
        {
            passButton.SetActive(false);

            deckCollider.enabled = true;
            TurnIndicatorDeck.SetActive(true);
            TurnIndicatorPile.SetActive(true);
        }
        else if (UltimateController.Instance.gameState == 3)
        {
            passButton.SetActive(false);

            deckCollider.enabled = false;
            TurnIndicatorPile.SetActive(true);
            TurnIndicatorDeck.SetActive(false);
        }
        else if (UltimateController.Instance.gameState == 4 || UltimateController.Instance.gameState == -1)
        {
            passButton.SetActive(false);

            deckCollider.enabled = false;
            TurnIndicatorPile.SetActive(false);
            TurnIndicatorDeck.SetActive(false);
        }
        else
        {
            passButton.SetActive(false);

            deckCollider.enabled = false;
            TurnIndicatorPile.SetActive(false);
            TurnIndicatorDeck.SetActive(false);

            ginButton.SetActive(false);
            knockButton.SetActive(false);
        }

        // Gin and knock can stay visible only in state 3; every other state hides them on every
        // frame.
        if (UltimateController.Instance.gameState != 3)
        {

            ginButton.SetActive(false);
            knockButton.SetActive(false);
        }

        // State 3 expects eleven cards and state 2 expects ten; the flag tells FixCardCountProblem
        // which case it is. This repeats every frame while the count is off.
        if (UltimateController.Instance.gameState == 3 && UltimateController.Instance.myCards.Count != 11)
        {
            FixCardCountProblem(true);
        }
        else if (UltimateController.Instance.gameState == 2 && UltimateController.Instance.myCards.Count != 10)
        {
            FixCardCountProblem(false);
        }

        // Restacks the pile every frame from the top down. For example, with cardSortingOrder 40
        // and three pile cards, the orders are 40, 37 and 34, with the last entry on top.
        int hiSortingOrder = UltimateController.Instance.discards.Count;
        if (hiSortingOrder > 0)
        {
            int sortingOrder = UltimateController.Instance.cardSortingOrder;
            for (int i = hiSortingOrder - 1; i >= 0; i--)
            {
                UltimateController.Instance.discards[i].GetComponent<Cards>().IncreasesortingOrder(sortingOrder);
                sortingOrder -= 3;
            }
        }

    }

    /// <summary>
    /// Optionally dismisses the pass button with its exit animation. Rescoring then runs only in
    /// state 3, and oldScore is passed on to CheckKnock; -1 is the same value DrawCard uses.
    /// </summary>
    public void CheckScore(int oldScore = -1, bool checkPass = false)
    {
        if (checkPass)
        {
            MiddleButtonAnim.Play("PassGo");
            passButton.SetActive(false);
        }

        if (UltimateController.Instance.gameState != 3)
        {
            return;
        }

        CalculateScore();

        CalculateDeadwoodScore();

        CheckKnock(oldScore);
    }

    /// <summary>
    /// Plays the exit animation of only the first visible button, checked in the order pass, knock,
    /// gin.
    /// </summary>
    public void CloseMiddleButtonAnims()
    {
        if (passButton.activeSelf)
            MiddleButtonAnim.Play("PassGo");
        else if (knockButton.activeSelf)
            MiddleButtonAnim.Play("KnockGo");
        else if (ginButton.activeSelf)
            MiddleButtonAnim.Play("GinGo");
    }
}
