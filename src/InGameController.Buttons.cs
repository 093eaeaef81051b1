/*
 * Handles the in-game button presses for a two-player card game: gin, pass, sort and leaving the
 * game. Each gameplay handler has two paths. With noServerGame set, it drives a local opponent and
 * ends the game through this class's own methods. Otherwise it sends a GameSparks real-time
 * message with a numeric opcode and updates the shared state on UltimateController.Instance.
 * Sorting runs two grouping strategies over the current hand and keeps whichever leaves the lower
 * sum of value2 over its ungrouped cards. Leaving resets the shared hand lists and game state,
 * notifies the server or single-player backend, cancels matchmaking and loads scene index 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using GameSparks.RT;
using GameSparks.Core;
using System;

public partial class InGameController : MonoBehaviour {

    /// <summary>
    /// Declares gin for the local player. It sets gameState to 6 on both paths and plays the finish
    /// sound at the end of either path.
    /// </summary>
    public void GinButtonPressed()
    {
        Debug.Log("gin pressed");
        MiddleButtonAnim.Play("GinGo");

        // Without a server, the game is ended locally with a Gin result. The hand's colliders are
        // switched off first so no card can be dragged while the end sequence runs.
        if (UltimateController.Instance.noServerGame)
        {
            UltimateController.Instance.gameState = 6;

            for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            {
                UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
            }

            noServerEndResult = gameEnds.Gin;
            NoServerGameEnd(0);
        }
        else
        {
            UltimateController.Instance.GinKnockTimeoutFlag = true;

            // The discard card is taken from deadwoods below. When deadwoods is empty, this moves
            // the first card of the first set holding 4 or more cards into deadwoods so there is a
            // card to pick. It runs only while _ginCount is at most 3, and it moves one card at
            // most because of the break.
            if (UltimateController.Instance.deadwoods.Count == 0 && _ginCount <= 3)
            {
                for (int i = 0; i < UltimateController.Instance.sets.Count; i++)
                {
                    //if a set has 4 or more cards move its first card to deadwood
                    if (UltimateController.Instance.sets[i].Count >= 4)
                    {
                        GameObject cardToMove = UltimateController.Instance.sets[i][0];
                        UltimateController.Instance.deadwoods.Add(cardToMove);
                        UltimateController.Instance.sets[i].Remove(cardToMove);
                        break;
                    }
                }
            }
            // _ginCount is reset on every networked gin, whether or not a card was moved.
            _ginCount = 0;

            UltimateController.Instance.gameState = 6;

            List<CardInfoNoServer> handCards = new List<CardInfoNoServer>();

            // The returned value is used as an index into deadwoods, not into myCards.
            int discardCardIndex = FindDiscardCard();

            GameObject discardCard = UltimateController.Instance.deadwoods[discardCardIndex];

            string discardCardJson = FSerializer.ToJson(ClientCardToServerCard(discardCard.GetComponent<Cards>()));

            // Builds a separate list so that removing the discard card leaves
            // UltimateController.Instance.myCards untouched. The hand sent to the server is every
            // card except the discard.
            List<GameObject> nonDeadWoodsCards = new List<GameObject>();

            for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            {
                nonDeadWoodsCards.Add(UltimateController.Instance.myCards[i]);

            }

            nonDeadWoodsCards.Remove(discardCard);

            ConvertCards(handCards, nonDeadWoodsCards);

            string handJson = FSerializer.ToJson(handCards);

            Debug.Log("discardCard: " + discardCardJson);

            Debug.Log("handJson: " + handJson);

            // Sends opcode 205 reliably, with the hand JSON under key 1 and the discard JSON under
            // key 2. The using block disposes the RTData once the send call returns.
            using (RTData data = RTData.Get())
            {
                data.SetString(1, handJson);
                data.SetString(2, discardCardJson);
                GSHelper.Instance.GameSparksRt.SendData(205, GameSparksRT.DeliveryIntent.RELIABLE, data, UltimateController.Instance.playerProfileClass.peerId);
                Debug.Log("gin message is sent");
            }

            // Disabling each BoxCollider2D stops the hand from taking further 2D pointer input
            // after gin has been sent.
            for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
            {
                UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        soundManager.Play(audioSources.finish);
    }
    /// <summary>
    /// Passes the current turn. The pass button is hidden at once, which also changes
    /// SortButtonPressed so that it recalculates scores and checks for a knock from then on.
    /// </summary>
    public void PassButtonPressed()
    {
        Debug.Log("pass pressed");
        passButton.SetActive(false);
        MiddleButtonAnim.Play("PassGo");

        // Locally, the server wait is ended and the countdown restarted at 20. The opponent then
        // acts next: it passes if the local player started the game and draws otherwise. gameState
        // becomes 4 either way.
        if (UltimateController.Instance.noServerGame)
        {
            NoMoreWaitServer(true);
            UltimateController.Instance.StopNoServerGameCountDown();
            UltimateController.Instance.WaitCountDownEnemy(20, false);
            if (UltimateController.Instance.whoStarts == UltimateController.Instance.playerProfileClass.peerId)
            {
                UltimateController.Instance.gameState = 4;
                MakeEnemyMovePass();
            }
            else
            {
                UltimateController.Instance.gameState = 4;
                MakeEnemyDraw(false, false);
            }
        }
        else
        {
            // Opcode 202 is sent with an empty payload, so the opcode alone carries the pass.
            // passCalled records that this player has passed.
            using (RTData data = RTData.Get())
            {
                GSHelper.Instance.GameSparksRt.SendData(202, GameSparksRT.DeliveryIntent.RELIABLE, data, UltimateController.Instance.playerProfileClass.peerId);
                Debug.Log("pass message is sent");
            }
            UltimateController.Instance.gameState = 4;
            UltimateController.Instance.passCalled = true;
            NoMoreWaitServer(true);
        }
    }
    /// <summary>
    /// Re-sorts the hand on screen. Both strategies are always run, and each one stores its
    /// ordering in seqMyCards or repMyCards and returns the value2 sum of its ungrouped cards.
    /// </summary>
    public void SortButtonPressed()
    {
        // The score is read before CalculateScore runs, so CheckKnock receives the value from
        // before this sort.
        int currentScore = UltimateController.Instance.score;

        int sequentialScore = SortSequential();
        int repetitiveScore = SortRepetitive();

        // Picks the lower leftover total. On a tie the repetitive ordering wins, because only a
        // strictly smaller sequential total selects seqMyCards.
        if(sequentialScore < repetitiveScore)
        {
            UltimateController.Instance.myCards = seqMyCards;
        }
        else
        {
            UltimateController.Instance.myCards = repMyCards;
        }

        GoCardPlacesSort();

        soundManager.Play(audioSources.click);

        // Scores and the knock check are refreshed only after the pass button has been hidden.
        // While it is visible, sorting changes only the card order.
        if (!passButton.activeSelf)
        {
            CalculateScore();
            CalculateDeadwoodScore();

            CheckKnock(currentScore);
        }
    }
    /// <summary>
    /// Returns the better ordering without assigning myCards or moving cards. Like
    /// SortButtonPressed, it still overwrites both seqMyCards and repMyCards.
    /// </summary>
    public List<GameObject> SortButtonPressedWithReturn()
    {
        int sequentialScore = SortSequential();
        int repetitiveScore = SortRepetitive();

        if (sequentialScore < repetitiveScore)
        {
            return seqMyCards;
        }
        else
        {
            return repMyCards;
        }
    }
    /// <summary>
    /// Groups the hand by value first, then by runs within each suit. Groups of 3 or more equal
    /// value2 cards are taken first, and runs of 3 or more consecutive value2 in one suit are found
    /// among the remaining cards. The result is every group in the order found, then the leftovers
    /// ascending by sortValue, and this is stored in repMyCards. The return value is the sum of
    /// value2 over the leftovers.
    /// </summary>
    private int SortRepetitive()
    {
        List<GameObject> repetitives = new List<GameObject>();
        List<List<GameObject>> repetitivesMain = new List<List<GameObject>>();

        List<GameObject> sortedCards = new List<GameObject>();
        List<GameObject> cards = new List<GameObject>();

		List<GameObject> hearts = new List<GameObject>();
        List<GameObject> spades = new List<GameObject>();
        List<GameObject> diamonds = new List<GameObject>();
        List<GameObject> clubs = new List<GameObject>();

		// Every card goes into cards, and into one suit list by its suit string. A card whose suit
		// matches none of the four strings is only in cards, so it can be grouped by value but
		// never appears among the leftovers.
		for (int i = 0; i < UltimateController.Instance.myCards.Count; i++)
        {
            cards.Add(UltimateController.Instance.myCards[i]);

            if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "karo")
            {
                diamonds.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "maça")
            {
                spades.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "kupa")
            {
                hearts.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "sinek")
            {
                clubs.Add(UltimateController.Instance.myCards[i]);
            }
        }

        // Each list is ordered by sortValue. The set and run searches below only compare
        // neighbouring entries, so this order decides which cards can be grouped together.
        cards.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        hearts.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        spades.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        diamonds.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        clubs.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        //find repetitive's

        repetitives = new List<GameObject>();
        // For each i, index advances while cards[index] has the same value2 as cards[i], so
        // cards[i..index-1] is a block of equal values. Equal value2 cards are only grouped when
        // they sit next to each other after the sortValue sort.
        int listCount = cards.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount; index++)
            {
                if (cards[i].GetComponent<Cards>().value2 == cards[index].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            // A block of at least 3 equal cards becomes a set. Setting i to index-1 makes the
            // loop's i++ continue at the first card after the block. Smaller blocks are not
            // skipped, so their later cards are checked again as starting points.
            if (index - i >= 3)
            {
                List<GameObject> repetitivesTemp = new List<GameObject>();

                for (int j = i; j < index; j++)
                {
                    repetitivesTemp.Add(cards[j]);
                    repetitives.Add(cards[j]);
                }

                repetitivesMain.Add(repetitivesTemp);
                i = index - 1;
            }
        }

        // Set cards are removed from their suit lists before the run search, so a card already in
        // a set can never also be counted in a run.
        for (int i = 0; i < repetitives.Count; i++)
        {
            if (repetitives[i].GetComponent<Cards>().suit == "kupa")
            {
                hearts.Remove(repetitives[i]);
            }
            else if (repetitives[i].GetComponent<Cards>().suit == "maça")
            {
                spades.Remove(repetitives[i]);
            }
            else if (repetitives[i].GetComponent<Cards>().suit == "karo")
            {
                diamonds.Remove(repetitives[i]);
            }
            else if (repetitives[i].GetComponent<Cards>().suit == "sinek")
            {
                clubs.Remove(repetitives[i]);
            }
        }

        listCount = hearts.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            // Stops one before the end so index + 1 stays in range. After this loop,
            // hearts[i..index] is the longest chain of consecutive value2 starting at i.
            for (index = i; index < listCount - 1; index++)
            {
                if (hearts[index].GetComponent<Cards>().value2 + 1 == hearts[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            // index-i >= 2 means at least 3 cards in the run. For example, with hearts value2 3,
            // 4, 5, 9, index stops at 2 when i is 0, so hearts[0..2] form a run and i jumps to 2,
            // then 3. Index 3 alone forms no run.
            if (index - i >= 2)
            {
                List<GameObject> repetitivesTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    repetitivesTemp.Add(hearts[j]);
                    repetitives.Add(hearts[j]);
                    cards.Remove(hearts[j]);
                }

                repetitivesMain.Add(repetitivesTemp);
                i = index;
            }
        }
        // repetitives still holds the set cards here as well as the new heart runs; removing all of
        // them leaves only leftover hearts.
        for (int i = 0; i < repetitives.Count; i++)
        {
            hearts.Remove(repetitives[i]);
        }

        // repetitives is reset so it collects only the spade runs. Set cards were already taken
        // out of spades earlier, so they do not need removing again.
        repetitives = new List<GameObject>();
        listCount = spades.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (spades[index].GetComponent<Cards>().value2 + 1 == spades[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> repetitivesTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    repetitivesTemp.Add(spades[j]);
                    repetitives.Add(spades[j]);
                    cards.Remove(spades[j]);
                }

                repetitivesMain.Add(repetitivesTemp);
                i = index;
            }
        }
        for (int i = 0; i < repetitives.Count; i++)
        {
            spades.Remove(repetitives[i]);
        }

        repetitives = new List<GameObject>();
        listCount = diamonds.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (diamonds[index].GetComponent<Cards>().value2 + 1 == diamonds[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> repetitivesTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    repetitivesTemp.Add(diamonds[j]);
                    repetitives.Add(diamonds[j]);
                    cards.Remove(diamonds[j]);
                }

                repetitivesMain.Add(repetitivesTemp);
                i = index;
            }
        }
        for (int i = 0; i < repetitives.Count; i++)
        {
            diamonds.Remove(repetitives[i]);
        }

        repetitives = new List<GameObject>();
        listCount = clubs.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (clubs[index].GetComponent<Cards>().value2 + 1 == clubs[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> repetitivesTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    repetitivesTemp.Add(clubs[j]);
                    repetitives.Add(clubs[j]);
                    cards.Remove(clubs[j]);
                }

                repetitivesMain.Add(repetitivesTemp);
                i = index;
            }
        }
        for (int i = 0; i < repetitives.Count; i++)
        {
            clubs.Remove(repetitives[i]);
        }

        // Groups are emitted in the order they were found: value sets first, then runs for hearts,
        // spades, diamonds and clubs. Each group keeps its internal order.
        for (int i = repetitivesMain.Count, j = 0; j < i; j++)
        {
            for (int k = repetitivesMain[j].Count, l = 0; l < k; l++)
            {
                sortedCards.Add(repetitivesMain[j][l]);
            }
        }

        // Only cards left in the four suit lists count toward the total. Cards that are in any
        // group have already been removed from those lists.
        int remainsTotal = 0;

        List<GameObject> remains = new List<GameObject>();

        listCount = hearts.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(hearts[i]);
            remainsTotal += hearts[i].GetComponent<Cards>().value2;
        }
        listCount = spades.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(spades[i]);
            remainsTotal += spades[i].GetComponent<Cards>().value2;
        }
        listCount = diamonds.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(diamonds[i]);
            remainsTotal += diamonds[i].GetComponent<Cards>().value2;
        }
        listCount = clubs.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(clubs[i]);
            remainsTotal += clubs[i].GetComponent<Cards>().value2;
        }

        // order ascending
        remains.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        listCount = remains.Count;
        for (int i = 0; i < listCount; i++)
        {
            sortedCards.Add(remains[i]);
        }

        // The ordering is stored in the field as well as being returned through the total, and the
        // sort handlers read it from repMyCards.
        repMyCards = sortedCards;
        return remainsTotal;
    }
    /// <summary>
    /// Mirror of SortRepetitive with the priorities reversed. Suit runs are taken first, then
    /// equal-value sets among the cards no run used. A pair of equal cards can also borrow a
    /// matching end card from a run of 4 or more. The ordering is stored in seqMyCards, and the
    /// value2 sum of the leftovers is returned.
    /// </summary>
    private int SortSequential()
    {
        List<GameObject> sequentials = new List<GameObject>();
        List<List<GameObject>> sequentialsMain = new List<List<GameObject>>();

        List<GameObject> cards = new List<GameObject>();
        List<GameObject> sortedCards = new List<GameObject>();

        List<GameObject> hearts = new List<GameObject>();
        List<GameObject> spades = new List<GameObject>();
        List<GameObject> diamonds = new List<GameObject>();
        List<GameObject> clubs = new List<GameObject>();

        int myCardsCount = UltimateController.Instance.myCards.Count;

        for (int i = 0; i < myCardsCount; i++)
        {
            cards.Add(UltimateController.Instance.myCards[i]);

            if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "karo")
            {
                diamonds.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "maça")
            {
                spades.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "kupa")
            {
                hearts.Add(UltimateController.Instance.myCards[i]);
            }
            else if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == "sinek")
            {
                clubs.Add(UltimateController.Instance.myCards[i]);
            }
        }

        cards.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        hearts.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        spades.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        diamonds.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        clubs.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        //find sequentials

        int listCount = hearts.Count;

        // The run search is the same as in SortRepetitive. Here, though, run cards are also
        // removed from cards, so the set search below sees only cards no run has claimed.
        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (hearts[index].GetComponent<Cards>().value2 + 1 == hearts[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> sequentialsTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    sequentialsTemp.Add(hearts[j]);
                    sequentials.Add(hearts[j]);
                    cards.Remove(hearts[j]);
                }

                sequentialsMain.Add(sequentialsTemp);
                i = index;
            }
        }
        for (int i = 0; i < sequentials.Count; i++)
        {
            hearts.Remove(sequentials[i]);
        }

        sequentials = new List<GameObject>();
        listCount = spades.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (spades[index].GetComponent<Cards>().value2 + 1 == spades[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> sequentialsTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    sequentialsTemp.Add(spades[j]);
                    sequentials.Add(spades[j]);
                    cards.Remove(spades[j]);
                }

                sequentialsMain.Add(sequentialsTemp);
                i = index;
            }
        }
        for (int i = 0; i < sequentials.Count; i++)
        {
            spades.Remove(sequentials[i]);
        }

        sequentials = new List<GameObject>();
        listCount = diamonds.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (diamonds[index].GetComponent<Cards>().value2 + 1 == diamonds[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> sequentialsTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    sequentialsTemp.Add(diamonds[j]);
                    sequentials.Add(diamonds[j]);
                    cards.Remove(diamonds[j]);
                }

                sequentialsMain.Add(sequentialsTemp);
                i = index;
            }
        }
        for (int i = 0; i < sequentials.Count; i++)
        {
            diamonds.Remove(sequentials[i]);
        }

        sequentials = new List<GameObject>();
        listCount = clubs.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount - 1; index++)
            {
                if (clubs[index].GetComponent<Cards>().value2 + 1 == clubs[index + 1].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (index - i >= 2)
            {
                List<GameObject> sequentialsTemp = new List<GameObject>();

                for (int j = i; j <= index; j++)
                {
                    sequentialsTemp.Add(clubs[j]);
                    sequentials.Add(clubs[j]);
                    cards.Remove(clubs[j]);
                }

                sequentialsMain.Add(sequentialsTemp);
                i = index;
            }
        }
        for (int i = 0; i < sequentials.Count; i++)
        {
            clubs.Remove(sequentials[i]);
        }

        //find repetitives

        sequentials = new List<GameObject>();
        // The set search runs over what is left in cards, still ordered by sortValue. Blocks of
        // equal value2 are found the same way as in SortRepetitive.
        listCount = cards.Count;

        for (int i = 0; i < listCount; i++)
        {
            int index;
            for (index = i; index < listCount; index++)
            {
                if (cards[i].GetComponent<Cards>().value2 == cards[index].GetComponent<Cards>().value2)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            // A block of exactly 2 equal cards looks for a run of 4 or more whose first or last
            // card has the same value2. For example, with a spade run of value2 4–7 and a leftover
            // ♥4 and ♦4 pair, the ♠4 is moved out, giving a new set of three 4s and leaving the
            // run at 5–7.
            if (index - i == 2)
            {
                int sequentialsCount = sequentialsMain.Count;

                for (int j = 0; j < sequentialsCount; j++)
                {
                    int lSequentialsMainCount = sequentialsMain[j].Count;
                    // Only runs of at least 4 can lose an end card, so the run still holds 3 cards
                    // afterwards. The first matching run is used, and the search stops at the
                    // break.
                    if (lSequentialsMainCount >= 4)
                    {
                        if (sequentialsMain[j][0].GetComponent<Cards>().value2 == cards[i].GetComponent<Cards>().value2)
                        {
                            List<GameObject> sequentialsTemp = new List<GameObject>();
                            GameObject moveCard = sequentialsMain[j][0];

                            sequentialsMain[j].Remove(moveCard);
                            sequentialsTemp.Add(moveCard);

                            for (int k = i; k < index; k++)
                            {
                                sequentialsTemp.Add(cards[k]);
                                sequentials.Add(cards[k]);
                            }

                            // Appending to sequentialsMain while looping is fine because the loop
                            // bound sequentialsCount was read before the loop, so new groups are
                            // not checked again. The pair is used once, so no other run gives up a
                            // card for it.
                            sequentialsMain.Add(sequentialsTemp);
                            break;
                        }
                        else if (sequentialsMain[j][lSequentialsMainCount - 1].GetComponent<Cards>().value2 == cards[i].GetComponent<Cards>().value2)
                        {
                            List<GameObject> sequentialsTemp = new List<GameObject>();
                            GameObject moveCard = sequentialsMain[j][sequentialsMain[j].Count - 1];

                            sequentialsMain[j].Remove(moveCard);
                            sequentialsTemp.Add(moveCard);

                            for (int k = i; k < index; k++)
                            {
                                sequentialsTemp.Add(cards[k]);
                                sequentials.Add(cards[k]);
                            }

                            sequentialsMain.Add(sequentialsTemp);
                            break;
                        }
                    }
                }
            }
            else if (index - i >= 3)
            {
                // A block of 3 or more equal cards becomes a set directly. As in SortRepetitive, i
                // is set to index-1 so the next pass starts after the block.
                List<GameObject> sequentialsTemp = new List<GameObject>();

                for (int j = i; j < index; j++)
                {
                    sequentialsTemp.Add(cards[j]);
                    sequentials.Add(cards[j]);
                }

                sequentialsMain.Add(sequentialsTemp);
                i = index - 1;
            }
        }

        // Removes set cards, including the pair cards used in a borrowed set, from their suit
        // lists. A card moved out of a run was already removed during the run phase, so it is not
        // counted as a leftover.
        for (int i = 0; i < sequentials.Count; i++)
        {
            if (sequentials[i].GetComponent<Cards>().suit == "kupa")
            {
                hearts.Remove(sequentials[i]);
            }
            else if (sequentials[i].GetComponent<Cards>().suit == "maça")
            {
                spades.Remove(sequentials[i]);
            }
            else if (sequentials[i].GetComponent<Cards>().suit == "karo")
            {
                diamonds.Remove(sequentials[i]);
            }
            else if (sequentials[i].GetComponent<Cards>().suit == "sinek")
            {
                clubs.Remove(sequentials[i]);
            }
        }

        // Output order is runs by suit, then the sets in the order they were made, including
        // borrowed sets. A run that gave up an end card keeps its place, now one card shorter.
        for (int i = sequentialsMain.Count, j = 0; j < i; j++)
        {
            for (int k = sequentialsMain[j].Count, l = 0; l < k; l++)
            {
                sortedCards.Add(sequentialsMain[j][l]);
            }
        }

        int remainsTotal = 0;

        List<GameObject> remains = new List<GameObject>();

        listCount = hearts.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(hearts[i]);
            remainsTotal += hearts[i].GetComponent<Cards>().value2;
        }
        listCount = spades.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(spades[i]);
            remainsTotal += spades[i].GetComponent<Cards>().value2;
        }
        listCount = diamonds.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(diamonds[i]);
            remainsTotal += diamonds[i].GetComponent<Cards>().value2;
        }
        listCount = clubs.Count;
        for (int i = 0; i < listCount; i++)
        {
            remains.Add(clubs[i]);
            remainsTotal += clubs[i].GetComponent<Cards>().value2;
        }

        // Leftovers are appended in ascending sortValue after all groups, so the ungrouped cards
        // sit together at the end of the hand.
        remains.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        listCount = remains.Count;
        for (int i = 0; i < listCount; i++)
        {
            sortedCards.Add(remains[i]);
        }

        seqMyCards = sortedCards;
        return remainsTotal;
    }
    /// <summary>
    /// Leaves the current game and returns to scene index 2. isGameEnd only chooses the analytics
    /// action and whether UnnecessaryStartGameFlag is set; all other steps run either way.
    /// </summary>
    public void ExitConfirmButtonPressed(bool isGameEnd = false)
    {
        Debug.Log("exit 0");

        if (isGameEnd)
        {
            UltimateController.Instance.UnnecessaryStartGameFlag = true;

            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("EndGame")
                .SetEventAction("Leave_GameFinished"));
        }
        else
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("EndGame")
                .SetEventAction("Leave_GameContinued"));
        }

        UltimateController.Instance.noServerCountinue = false;
        UltimateController.Instance.isDisconnected = false;

        // The shared hand, deadwood, set and discard collections are replaced with new empty lists
        // rather than cleared. Any other holder of the old list objects keeps their contents.
        // gameState -1 marks that no game is in progress.
        UltimateController.Instance.myCards = new List<GameObject>();
        UltimateController.Instance.deadwoods = new List<GameObject>();
        UltimateController.Instance.sets = new List<List<GameObject>>();
        UltimateController.Instance.discards = new List<GameObject>();
        UltimateController.Instance.gameState = -1;

        Debug.Log("exit 1");


        // In a networked game, opcode 206 is sent before Disconnect so the message goes out while
        // the real-time session is still open.
        if (!UltimateController.Instance.noServerGame)
        {
            Debug.Log("exit 11");
            using (RTData data = RTData.Get())
            {
                GSHelper.Instance.GameSparksRt.SendData(206, GameSparksRT.DeliveryIntent.RELIABLE, data, UltimateController.Instance.playerProfileClass.peerId);
                Debug.Log("leave game is sent");
            }

            GSHelper.Instance.GameSparksRt.Disconnect();
        }
        else
        {
            Debug.Log("exit 12");
            // The single-player backend is told only when packet103 does not report the game as
            // completed. The response callback is empty, so the result of the request is ignored.
            if (!UltimateController.Instance.packet103.gameCompleted)
            {
                List<EventAttribute> eventAttributes = new List<EventAttribute>();

                EventAttribute eventAttribute = new EventAttribute();
                eventAttribute.key = "requestAction";
                eventAttribute.value = "LeaveGame";
                eventAttributes.Add(eventAttribute);

                eventAttribute = new EventAttribute();
                eventAttribute.key = "requestData";
                eventAttribute.value = string.Empty;
                eventAttributes.Add(eventAttribute);

                RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributes, (response) => {
                });
            }
        }

        Debug.Log("exit 2");

        Debug.Log("exit 21");

        // The no-server path takes room and score from singlePlayerClass strings through
        // int.Parse, which throws if either string is not a whole number. The networked path uses
        // the stored rematch values. Both paths pass the same bet and jackpot_rematch.
        if (UltimateController.Instance.noServerGame)
        {
            GSHelper.Instance.CancelMatchmaking(int.Parse(UltimateController.Instance.singlePlayerClass.roomId), int.Parse(UltimateController.Instance.singlePlayerClass.score), UltimateController.Instance.bet, UltimateController.Instance.jackpot_rematch);
        }
        else
        {
            GSHelper.Instance.CancelMatchmaking(UltimateController.Instance.roomIndex_rematch, UltimateController.Instance.score_rematch, UltimateController.Instance.bet, UltimateController.Instance.jackpot_rematch);
        }

        Debug.Log("exit 3");

        UltimateController.Instance.isGameEnd = false;

        Debug.Log("exit 4");

        // Loads by build index rather than by name, so this depends on the scene order in the
        // build settings.
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Plays only the popup's closing animation. The popup GameObject is not deactivated here.
    /// </summary>
    public void ExitCancelButtonPressed()
    {
        ExitPopUp.GetComponent<Animator>().Play("PopUpGo");
    }

    /// <summary>
    /// The popup is activated before its Animator is told to play, because an Animator on an
    /// inactive GameObject does not run.
    /// </summary>
    public void ExitButton()
    {
        ExitPopUp.SetActive(true);
        ExitPopUp.GetComponent<Animator>().Play("PopUpCome");
    }
}
