/*
 * Runs the offline opponent's turn for a gin-rummy style game. It splits the enemy hand into
 * same-value groups and same-suit runs, scores the leftover deadwood, decides whether to take the
 * top discard or draw from the shuffled deck, and then either discards a card or ends the hand
 * with gin or knock. Control enters through MakeEnemyDraw or MakeEnemyMovePass; each starts a
 * delayed coroutine that may call MakeEnemyDiscard, whose own coroutine discards and hands play
 * back. All of them share the hand, deadwood and discard lists, the remaining-card count and the
 * deck index kept on the UltimateController singleton. CalculateEnemyScore reads only
 * enemyDeadwoods, so the code calls SortEnemyHand before each recalculation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class InGameController : MonoBehaviour {

    /// <summary>
    /// Splits the enemy hand into melds and deadwood. Same-value groups of three or more are taken
    /// first; then runs of three or more consecutive value2 within one suit are taken from what is
    /// left; the rest is deadwood. Melds go to enemySets, melds followed by sorted deadwood go to
    /// repMEnemyCards, deadwood goes to the singleton's enemyDeadwoods, and the deadwood count is
    /// returned.
    /// </summary>
    private int SortRepEnemy () {
        // Collects the cards already placed in a meld, so they can be taken out of the per-suit
        // lists after each pass.
        List<GameObject> cacheCards = new List<GameObject> ();
        List<List<GameObject>> result = new List<List<GameObject>> ();

        List<GameObject> repMCards = new List<GameObject> ();
        List<GameObject> repMCopyCards = new List<GameObject> ();
        List<GameObject> repKupaCards = new List<GameObject> ();
        List<GameObject> repMaceCards = new List<GameObject> ();
        List<GameObject> repKaroCards = new List<GameObject> ();
        List<GameObject> repSinekCards = new List<GameObject> ();


        int numberOfCards = MonoSingleton<UltimateController>.Instance.enemyCard.Count;
        int i;

        // Each card goes into the copy list and into the list of its suit. Suits are matched by
        // their exact strings, and a card whose suit matches none of the four lands in no suit
        // list.
        for (i = 0; i < numberOfCards; i++) {
            repMCopyCards.Add (MonoSingleton<UltimateController>.Instance.enemyCard[i]);
            if (MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().suit == "karo") {
                repKaroCards.Add (MonoSingleton<UltimateController>.Instance.enemyCard[i]);
            } else if (MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().suit == "maça") {
                repMaceCards.Add (MonoSingleton<UltimateController>.Instance.enemyCard[i]);
            } else if (MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().suit == "kupa") {
                repKupaCards.Add (MonoSingleton<UltimateController>.Instance.enemyCard[i]);
            } else if (MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().suit == "sinek") {
                repSinekCards.Add (MonoSingleton<UltimateController>.Instance.enemyCard[i]);
            }
        }

        // The scans below compare only neighbouring entries, so they rely on this sortValue order
        // putting equal and consecutive value2 cards next to each other.
        repMCopyCards.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });
        repKupaCards.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });
        repMaceCards.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });
        repKaroCards.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });
        repSinekCards.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });

        //find the same values to understand the triples and use it when making new list array
        cacheCards = new List<GameObject> ();
        numberOfCards = repMCopyCards.Count;
        // j2 advances while the value2 matches card j. Example: value2 5, 5, 5, 7 with j = 0 stops
        // at j2 = 3, which gives a group of three fives.
        for (int j = 0; j < numberOfCards; j++) {
            int j2 = j;
            while (j2 < numberOfCards) {
                if (repMCopyCards[j].GetComponent<Cards>().value2 == repMCopyCards[j2].GetComponent<Cards>().value2) {
                    j2++;
                } else {
                    break;
                }
            }

            // Three or more equal values form a group. Setting j to j2 - 1 makes the loop's j++
            // resume at the first card after the group. A shorter stretch moves on by one card
            // only, so a pair is rescanned from its second card.
            if (j2 - j >= 3) {
                List<GameObject> triples = new List<GameObject> ();
                for (int z = j; z < j2; z++) {
                    triples.Add (repMCopyCards[z]);
                    cacheCards.Add (repMCopyCards[z]);
                }
                result.Add (triples);
                j = j2 - 1;
            }
        }

        // Grouped cards leave their suit lists, so no card is used in both a group and a run.
        // Same-value groups therefore take precedence over runs.
        for (int s = 0; s < cacheCards.Count; s++) {
            if (cacheCards[s].GetComponent<Cards> ().suit == "kupa") {
                repKupaCards.Remove (cacheCards[s]);
            } else if (cacheCards[s].GetComponent<Cards> ().suit == "maça") {
                repMaceCards.Remove (cacheCards[s]);
            } else if (cacheCards[s].GetComponent<Cards> ().suit == "karo") {
                repKaroCards.Remove (cacheCards[s]);
            } else if (cacheCards[s].GetComponent<Cards> ().suit == "sinek") {
                repSinekCards.Remove (cacheCards[s]);
            }
        }
        //same kind
        numberOfCards = repKupaCards.Count;
        // k2 advances while each next card is exactly one value2 higher. Example: kupa value2 3,
        // 4, 5, 9 from k = 0 stops at k2 = 2, because 5 + 1 is not 9, which gives the run 3, 4, 5.
        for (int k = 0; k < numberOfCards; k++) {
            int k2 = k;
            while (k2 < numberOfCards - 1) {
                if (repKupaCards[k2].GetComponent<Cards>().value2 + 1 == repKupaCards[k2 + 1].GetComponent<Cards>().value2) {
                    k2++;
                } else {
                    break;
                }
            }

            // k2 - k >= 2 means at least three cards. Setting k = k2 lets k++ continue after the
            // run, so runs never overlap.
            if (k2 - k >= 2) {
                List<GameObject> kupaSets = new List<GameObject> ();
                for (int z = k; z <= k2; z++) {
                    kupaSets.Add (repKupaCards[z]);
                    cacheCards.Add (repKupaCards[z]);
                    repMCopyCards.Remove (repKupaCards[z]);
                }
                result.Add (kupaSets);
                k = k2;
            }
        }

        // cacheCards still holds the group cards here as well; removing them again changes
        // nothing, because they already left the suit lists above.
        for (int h = 0; h < cacheCards.Count; h++) {
            repKupaCards.Remove (cacheCards[h]);
        }
        // Reset so each later suit pass removes only its own run cards.
        cacheCards = new List<GameObject> ();
        //same type
        numberOfCards = repMaceCards.Count;
        // Same run scan as the kupa pass, applied to maça.
        for (int k = 0; k < numberOfCards; k++) {
            int k2 = k;
            while (k2 < numberOfCards - 1) {
                if (repMaceCards[k2].GetComponent<Cards>().value2 + 1 == repMaceCards[k2 + 1].GetComponent<Cards>().value2) {
                    k2++;
                } else {
                    break;
                }
            }

            if (k2 - k >= 2) {
                List<GameObject> maceSets = new List<GameObject> ();
                for (int z = k; z <= k2; z++) {
                    maceSets.Add (repMaceCards[z]);
                    cacheCards.Add (repMaceCards[z]);
                    repMCopyCards.Remove (repMaceCards[z]);
                }
                result.Add (maceSets);
                k = k2;
            }
        }
        for (int h = 0; h < cacheCards.Count; h++) {
            repMaceCards.Remove (cacheCards[h]);
        }

        cacheCards = new List<GameObject> ();

        // Same run scan, applied to karo.
        numberOfCards = repKaroCards.Count;
        for (int k = 0; k < numberOfCards; k++) {
            int k2 = k;
            while (k2 < numberOfCards - 1) {
                if (repKaroCards[k2].GetComponent<Cards>().value2 + 1 == repKaroCards[k2 + 1].GetComponent<Cards>().value2) {
                    k2++;
                } else {
                    break;
                }
            }

            if (k2 - k >= 2) {
                List<GameObject> karoSets = new List<GameObject> ();
                for (int z = k; z <= k2; z++) {
                    karoSets.Add (repKaroCards[z]);
                    cacheCards.Add (repKaroCards[z]);
                    repMCopyCards.Remove (repKaroCards[z]);
                }
                result.Add (karoSets);
                k = k2;
            }
        }

        for (int h = 0; h < cacheCards.Count; h++) {
            repKaroCards.Remove (cacheCards[h]);
        }

        cacheCards = new List<GameObject> ();
        // Same run scan, applied to sinek.
        numberOfCards = repSinekCards.Count;
        for (int k = 0; k < numberOfCards; k++) {
            int k2 = k;
            while (k2 < numberOfCards - 1) {
                if (repSinekCards[k2].GetComponent<Cards>().value2 + 1 == repSinekCards[k2 + 1].GetComponent<Cards>().value2) {
                    k2++;
                } else {
                    break;
                }
            }

            if (k2 - k >= 2) {
                List<GameObject> sinekSets = new List<GameObject> ();
                for (int z = k; z <= k2; z++) {
                    sinekSets.Add (repSinekCards[z]);
                    cacheCards.Add (repSinekCards[z]);
                    repMCopyCards.Remove (repSinekCards[z]);
                }
                result.Add (sinekSets);
                k = k2;
            }
        }

        for (int h = 0; h < cacheCards.Count; h++) {
            repSinekCards.Remove (cacheCards[h]);
        }
        // enemySets refers to the same list object as result.
        enemySets = result;
        // The melds are flattened first, so the reordered hand starts with every meld card.
        for (int g = result.Count, i2 = 0; i2 < g; i2++) {
            for (int j2 = result[i2].Count, k2 = 0; k2 < j2; k2++) {
                repMCards.Add (result[i2][k2]);
            }
        }

        // Whatever remains in the four suit lists is deadwood, and the returned count equals
        // deadwoods.Count.
        int deadwoodCount = 0;

        List<GameObject> deadwoods = new List<GameObject> ();
        numberOfCards = repKupaCards.Count;
        deadwoodCount += numberOfCards;
        for (i = 0; i < numberOfCards; i++) {
            deadwoods.Add (repKupaCards[i]);
        }

        numberOfCards = repMaceCards.Count;
        deadwoodCount += numberOfCards;
        for (i = 0; i < numberOfCards; i++) {
            deadwoods.Add (repMaceCards[i]);
        }

        numberOfCards = repKaroCards.Count;
        deadwoodCount += numberOfCards;
        for (i = 0; i < numberOfCards; i++) {
            deadwoods.Add (repKaroCards[i]);
        }

        numberOfCards = repSinekCards.Count;
        deadwoodCount += numberOfCards;
        for (i = 0; i < numberOfCards; i++) {
            deadwoods.Add (repSinekCards[i]);
        }

        // Deadwood from all suits is sorted together by sortValue and appended after the meld
        // cards.
        deadwoods.Sort (delegate (GameObject p1, GameObject p2) {
            return p1.GetComponent<Cards> ().sortValue.CompareTo (p2.GetComponent<Cards> ().sortValue);
        });

        numberOfCards = deadwoods.Count;
        for (i = 0; i < numberOfCards; i++) {
            repMCards.Add (deadwoods[i]);
        }

        repMEnemyCards = repMCards;
        MonoSingleton<UltimateController>.Instance.enemyDeadwoods = deadwoods;
        return deadwoodCount;
    }

    /// <summary>
    /// Adds up the value of every deadwood card and leaves out the highest one. Example: values 2,
    /// 7 and 10 total 19; subtracting 10 gives 9. An empty deadwood list gives 0.
    /// </summary>
    private void  CalculateEnemyScore () {
        int deadwoodTotalValue = 0;
        int lessMaxValue = 0;
        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count; i++) {
            // The highest value starts at 0 and uses >=, so with a single card the score is 0.
            if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value >= lessMaxValue) {
                lessMaxValue = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value;
            }
            deadwoodTotalValue += MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value;
        }
        enemyScore = deadwoodTotalValue - lessMaxValue;
    }

    /// <summary>
    /// Brings the enemy to ten cards before its turn. Extra cards are cut from the end, and a
    /// missing card is drawn from the deck. quick shortens the think delay to 0.1 s. keepDiscard
    /// makes the coroutine keep the top discard whatever the score.
    /// </summary>
    public void  MakeEnemyDraw (bool keepDiscard = false, bool quick = false) {

        Debug.Log ("ns enemy draw");
        int cardCount = MonoSingleton<UltimateController>.Instance.enemyCard.Count;
        // Cuts from the end. Example: 12 cards removes index 11 and then index 10, stopping at 10.
        if (cardCount > 10) {
            for (int i = cardCount; i > 10; i--) {
                MonoSingleton<UltimateController>.Instance.enemyCard.RemoveAt (i - 1);
            }
        } else if (cardCount < 10) {
            // With no deck cards left, the hand ends as a tie. The highest deadwood value is
            // picked with >=, so among equal values the later card wins.
            if (MonoSingleton<UltimateController>.Instance.cardLeftNumber <= 0) {
                MonoSingleton<UltimateController>.Instance.gameState = 7;
                // I'll send the card with much value.
                int maxValue = 0;
                // If the deadwood list is empty, this new empty object stays as onTable; it is
                // destroyed once read.
                GameObject blank = new GameObject ();
                GameObject onTable = blank;
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count; i++) {
                    if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value >= maxValue) {
                        maxValue = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value;
                        onTable = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i];
                    }
                }
                // cardToBeDiscarded must be set before NoServerGameEnd(-1) runs, and noServerTie
                // is cleared only after it.
                cardToBeDiscarded = ToNoServerCard (onTable);
                Destroy (blank);
                noServerEndResult = gameEnds.Tie;
                NoServerGameEnd (-1);
                noServerTie = false;
                return;
            }
            // Only one card is drawn, even if more than one is missing: a hand of 8 becomes 9.
            MonoSingleton<UltimateController>.Instance.cardLeftNumber--;

            cardLeftText.GetComponent<TextMesh> ().text = MonoSingleton<UltimateController>.Instance.cardLeftNumber.ToString ();
            // The next card comes from the shuffled prefab list at cardArrayIndex. The index then
            // advances, so that entry is not dealt again.
            GameObject drawnCard = Instantiate (CardArrayShuffle[MonoSingleton<UltimateController>.Instance.cardArrayIndex], new Vector3 (0, 7, 0), Quaternion.identity);
            MonoSingleton<UltimateController>.Instance.cardArrayIndex++;
            drawnCard.tag = "OnEnemy";

            MonoSingleton<UltimateController>.Instance.enemyCard.Add (drawnCard);
            // The drawn card is added to the deadwood list as well, so the next score counts it.
            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (drawnCard);
        }
        // The enemy's own 20-second countdown replaces the game countdown before the think delay
        // starts.
        NoMoreWaitServer (true);
        MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDown ();
        MonoSingleton<UltimateController>.Instance.WaitCountDownEnemy (20, false);
        // The float overload returns a value from 0.5 to 1.5 inclusive.
        float rnd = UnityEngine.Random.Range (0.5f, 1.5f);
        if (quick) {
            rnd = 0.1f;
        }
        StartCoroutine(EnemyDrawCoroutine(rnd, keepDiscard));
    }
    /// <summary>
    /// The top discard is tried in the hand first. It is kept only if it lowers the enemy score, or
    /// if keepDiscard forces it. Otherwise it goes back to the pile and a deck card is drawn
    /// instead.
    /// </summary>
    IEnumerator EnemyDrawCoroutine (float sec, bool keepDiscard) {
        yield return new WaitForSeconds(sec);
        // Scores the hand before any pickup.
        SortEnemyHand ();
        CalculateEnemyScore ();
        // Same tie ending as MakeEnemyDraw when the deck count is zero at this point.
        if (MonoSingleton<UltimateController>.Instance.cardLeftNumber <= 0) {
            MonoSingleton<UltimateController>.Instance.gameState = 7;
            // I'll send the card with much value.
            int maxValue = 0;
            GameObject blank = new GameObject ();
            GameObject onTable = blank;
            for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count; i++) {
                if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value >= maxValue) {
                    maxValue = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value;
                    onTable = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i];
                }
            }
            cardToBeDiscarded = ToNoServerCard (onTable);
            Destroy (blank);
            noServerEndResult = gameEnds.Tie;
            NoServerGameEnd (-1);
            noServerTie = false;
        } else {
            // The top of the pile is the last element, so discards must not be empty here.
            GameObject cardToBeDrawed = MonoSingleton<UltimateController>.Instance.discards[MonoSingleton<UltimateController>.Instance.discards.Count - 1];
            // oldEnemyScore is the score without the discard. Both the keep decision and the deck
            // search compare against it.
            int oldEnemyScore = enemyScore;
            MonoSingleton<UltimateController>.Instance.enemyCard.Add (cardToBeDrawed);
            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (cardToBeDrawed);
            MonoSingleton<UltimateController>.Instance.discards.Remove (cardToBeDrawed);
            SortEnemyHand ();
            CalculateEnemyScore ();
            // Example: an old score of 12 and a new score of 8 keeps the card. An unchanged score
            // of 12 returns it, unless keepDiscard is set.
            if (oldEnemyScore > enemyScore || keepDiscard) {
                StartCoroutine (MoveRotate (cardToBeDrawed, new Vector3 (0, 7, 0), new Vector3 (0, 0, 0), "OnEnemy", false, false, 0.1f, false));
                StartCoroutine (Animating.Interpolate (cardToBeDrawed.transform.localScale.x, 0.7f, 0.5f, (float val) => {
                    cardToBeDrawed.transform.localScale = new Vector3 (val, val, 1.0f);
                    return AnimationState.Play;
                },
                  EaseType.EaseOutCubic));
                // The state is set and the score recalculated before the discard step starts.
                MonoSingleton<UltimateController>.Instance.gameState = 4;
                CalculateEnemyScore ();
                MakeEnemyDiscard(false);
            } else {
                // Adding the card back at the end puts it on top of the pile again.
                MonoSingleton<UltimateController>.Instance.enemyCard.Remove (cardToBeDrawed);
                MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Remove (cardToBeDrawed);
                MonoSingleton<UltimateController>.Instance.discards.Add (cardToBeDrawed);
                // This card back is only a visual for the deck draw. It flies to the enemy and is
                // destroyed after 2 seconds.
                GameObject tmp = Instantiate (cardBack, new Vector3 (-4.65f, 0.7f, 0), Quaternion.identity);
                StartCoroutine (Animating.Interpolate (tmp.transform.localScale.x, 0.5f, 0.5f, (float val) => {
                    tmp.transform.localScale = new Vector3 (val, val, 1.0f);
                    return AnimationState.Play;
                },
                  EaseType.EaseOutCubic));
                tmp.transform.eulerAngles = new Vector3 (0, 0, 24);
                StartCoroutine (MoveRotate (tmp, new Vector3 (0, 7, 0), new Vector3 (0, 0, 0), "OnEnemy", false, false, 0.1f, false));
                Destroy (tmp, 2.0f);

                // The deck count drops once here, whichever branch below does the draw.
                MonoSingleton<UltimateController>.Instance.cardLeftNumber--;
                cardLeftText.GetComponent<TextMesh> ().text = MonoSingleton<UltimateController>.Instance.cardLeftNumber.ToString ();
                // The int overload returns 0 to 99, so cheatPossibility works as a percentage: 30
                // means 30 of the 100 values take this branch.
                int possibility = UnityEngine.Random.Range (0, 100);
                if (possibility < cheatPossibility) {
                    bool isSuccessCheat = false;
                    Debug.Log ("oops");

                    //look through the deck for a card that lowers the enemy score
                    for (int i = MonoSingleton<UltimateController>.Instance.cardArrayIndex; i < CardArrayShuffle.Count; i++) {

                        // Each undealt card is instantiated far off screen, added to the hand and
                        // scored.
                        GameObject trialCard = Instantiate (CardArrayShuffle[i], new Vector3 (100, 107, 100), Quaternion.identity);
                        MonoSingleton<UltimateController>.Instance.enemyCard.Add (trialCard);
                        SortEnemyHand ();
                        CalculateEnemyScore ();

                        // Only a strict drop below the score before the discard was tried is
                        // accepted.
                        if (oldEnemyScore > enemyScore) {
                            trialCard.transform.position = new Vector3 (0, 7, 0);
                            MonoSingleton<UltimateController>.Instance.cardArrayIndex++;
                            trialCard.tag = "OnEnemy";

                            // The chosen prefab moves to index 0. Example: with cardArrayIndex 5
                            // and i = 8, entries 0 to 7 shift up by one; the entry that was at 5
                            // is now at 6, which is the new cardArrayIndex. The next normal draw
                            // is therefore unchanged, and the chosen card sits among the dealt
                            // entries.
                            GameObject cheatCard = CardArrayShuffle[i];
                            CardArrayShuffle.Remove (cheatCard);
                            CardArrayShuffle.Insert (0, cheatCard);
                            MonoSingleton<UltimateController>.Instance.gameState = 4;
                            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (trialCard);
                            MonoSingleton<UltimateController>.Instance.discards.Remove (trialCard);
                            CalculateEnemyScore ();
                            MakeEnemyDiscard(false);
                            isSuccessCheat = true;
                            break;
                        } else {
                            // Rejected trial cards leave the hand and are destroyed, so the hand
                            // is back to its size before the search.
                            MonoSingleton<UltimateController>.Instance.enemyCard.Remove (trialCard);
                            Destroy (trialCard);
                        }

                    }


                    // If no undealt card lowers the score, this falls back to a normal draw at
                    // cardArrayIndex.
                    if (!isSuccessCheat) {
                        GameObject drawnCard = Instantiate (CardArrayShuffle[MonoSingleton<UltimateController>.Instance.cardArrayIndex], new Vector3 (0, 7, 0), Quaternion.identity);
                        MonoSingleton<UltimateController>.Instance.cardArrayIndex += 1;
                        drawnCard.tag = "OnEnemy";

                        MonoSingleton<UltimateController>.Instance.enemyCard.Add (drawnCard);
                        MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (drawnCard);
                        CalculateEnemyScore ();
                        MakeEnemyDiscard(false);
                    }

                } else {
                    GameObject drawnCard = Instantiate (CardArrayShuffle[MonoSingleton<UltimateController>.Instance.cardArrayIndex], new Vector3 (0, 7, 0), Quaternion.identity);
                    MonoSingleton<UltimateController>.Instance.cardArrayIndex += 1;
                    drawnCard.tag = "OnEnemy";

                    MonoSingleton<UltimateController>.Instance.enemyCard.Add (drawnCard);
                    MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (drawnCard);
                    CalculateEnemyScore ();
                    MakeEnemyDiscard(false);
                }

            }
            // The sound and the drew flag run on both the keep path and the deck path, but not on
            // the tie ending.
            soundManager.Play (audioSources.draw);
            MonoSingleton<UltimateController>.Instance.hasOpponentDrewCard = true;
        }

    }

    /// <summary>
    /// Pass-phase version of the draw decision. The top discard is added to the hand but not to the
    /// deadwood list, and the scores before and after are handed to the coroutine.
    /// </summary>
    private void MakeEnemyMovePass () {
        Debug.Log ("make enemy pass");
        SortEnemyHand ();
        CalculateEnemyScore ();
        GameObject cardToBeDrawed = MonoSingleton<UltimateController>.Instance.discards[MonoSingleton<UltimateController>.Instance.discards.Count - 1];
        int oldEnemyScore = enemyScore;
        MonoSingleton<UltimateController>.Instance.enemyCard.Add (cardToBeDrawed);
        MonoSingleton<UltimateController>.Instance.discards.Remove (cardToBeDrawed);
        SortEnemyHand ();
        CalculateEnemyScore ();
        StartCoroutine (EnemyPassCoroutine (cardToBeDrawed, oldEnemyScore));
    }
    IEnumerator EnemyPassCoroutine (GameObject firstCard, int oldEnemyScore) {
        // The int overload excludes 4, so the wait is 2 or 3 seconds.
        int sec = UnityEngine.Random.Range (2, 4);
        yield return new WaitForSeconds(sec);
        // The discard is kept only if it lowered the score; otherwise it goes back on top of the
        // pile.
        if (oldEnemyScore > enemyScore) {
            Debug.Log ("enemy yerdeki kartı aldı");
            StartCoroutine (MoveRotate (firstCard, new Vector3 (0, 7, 0), new Vector3 (0, 0, 0), "OnEnemy", false, false, 0.1f, false));
            MonoSingleton<UltimateController>.Instance.gameState = 4;
            MakeEnemyDiscard(false);
        } else {
            MonoSingleton<UltimateController>.Instance.enemyCard.Remove (firstCard);
            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Remove (firstCard);
            MonoSingleton<UltimateController>.Instance.discards.Add (firstCard);
            // Who started the hand decides the next game state and the middle-button animation.
            // The player's countdown restarts and the enemy's countdown stops in both cases.
            if (MonoSingleton<UltimateController>.Instance.whoStarts == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId) {
                MonoSingleton<UltimateController>.Instance.gameState = 2;
                MonoSingleton<UltimateController>.Instance.WaitCountDown (20, false);
                MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDownenemy ();
                MiddleButtonAnim.Play ("Idle");
            } else {
                MonoSingleton<UltimateController>.Instance.gameState = 1;
                MonoSingleton<UltimateController>.Instance.WaitCountDown (20, false);
                MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDownenemy ();
                MiddleButtonAnim.Play ("PassCome");
            }

        }
    }

    /// <summary>
    /// Brings the enemy hand to eleven cards before the discard coroutine, either by cutting from
    /// the end or by drawing one deck card. It uses the same tie ending when the deck count is
    /// zero.
    /// </summary>
    public void MakeEnemyDiscard (bool quick = false) {
        Debug.Log ("MakeEnemyDiscard " + MonoSingleton<UltimateController>.Instance.enemyCard.Count);
        int cardCount = MonoSingleton<UltimateController>.Instance.enemyCard.Count;
        // Example: 13 cards removes index 12 and then index 11.
        if (cardCount > 11) {
            for (int i = cardCount; i > 11; i--) {
                MonoSingleton<UltimateController>.Instance.enemyCard.RemoveAt (i - 1);
            }
        } else if (cardCount < 11) {
            Debug.Log ("cardLeftNumber: " + MonoSingleton<UltimateController>.Instance.cardLeftNumber);
            if (MonoSingleton<UltimateController>.Instance.cardLeftNumber <= 0) {
                MonoSingleton<UltimateController>.Instance.gameState = 7;
                // I'll send the card with much value.
                int maxValue = 0;
                GameObject blank = new GameObject ();
                GameObject onTable = blank;
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count; i++) {
                    if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value >= maxValue) {
                        maxValue = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards> ().value;
                        onTable = MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i];
                    }
                }
                cardToBeDiscarded = ToNoServerCard (onTable);
                Destroy (blank);
                noServerEndResult = gameEnds.Tie;
                NoServerGameEnd (-1);
                noServerTie = false;
                return;
            }
            // As in MakeEnemyDraw, at most one card is drawn here.
            MonoSingleton<UltimateController>.Instance.cardLeftNumber--;
            cardLeftText.GetComponent<TextMesh> ().text = MonoSingleton<UltimateController>.Instance.cardLeftNumber.ToString ();
            GameObject drawnCard = Instantiate (CardArrayShuffle[MonoSingleton<UltimateController>.Instance.cardArrayIndex], new Vector3 (0, 7, 0), Quaternion.identity);
            MonoSingleton<UltimateController>.Instance.cardArrayIndex++;
            drawnCard.tag = "OnEnemy";

            MonoSingleton<UltimateController>.Instance.enemyCard.Add (drawnCard);
            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (drawnCard);
        }
        // Both arguments are ints, so the int overload with an excluded maximum always returns 1.
        // The delay is one second, or zero when quick is set.
        float rnd = UnityEngine.Random.Range (1, 2);
        if (quick) {
            rnd = 0;
        }
        StartCoroutine(EnemyDiscardCoroutine(rnd));
    }
    IEnumerator EnemyDiscardCoroutine (float sec) {
        yield return new WaitForSeconds(sec);
        Debug.Log ("ns enemy discard - roundCount: " + _roundCount);
        // 0 to 99; the <= 65 checks below pass for 66 of the 100 values.
        int knockPossibility = UnityEngine.Random.Range (0, 100);
        bool isNormalDiscard = true;
        SortEnemyHand ();
        CalculateEnemyScore ();
        // Gin needs zero deadwood score, a round count of at least 3, the player on 10 cards, the
        // enemy on 11, and a passing roll.
        if (enemyScore == 0 && _roundCount >= 3 && MonoSingleton<UltimateController>.Instance.myCards.Count == 10 &&
          MonoSingleton<UltimateController>.Instance.enemyCard.Count == 11 && knockPossibility <= 65) {
            Debug.Log ("gin success");

            // For a new player with a GameCount under 2, the ending is skipped and the turn ends
            // with a normal discard. Adding enemyCard[0] to the deadwood list makes sure the scan
            // below has a candidate.
            if (MonoSingleton<UltimateController>.Instance.isNewPlayer && MonoSingleton<UltimateController>.Instance.GameCount < 2) {
                isNormalDiscard = true;
                MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (MonoSingleton<UltimateController>.Instance.enemyCard[0]);

            } else {
                isNormalDiscard = false;
                MonoSingleton<UltimateController>.Instance.gameState = 6;
                noServerEndResult = gameEnds.Gin;
                NoServerGameEnd (1);
            }

        } else if (enemyScore <= 10 && _roundCount >= 2 && knockPossibility <= 65 && MonoSingleton<UltimateController>.Instance.score > enemyScore &&
          MonoSingleton<UltimateController>.Instance.myCards.Count == 10 && MonoSingleton<UltimateController>.Instance.enemyCard.Count == 11) {
            Debug.Log ("knock success");

            if (MonoSingleton<UltimateController>.Instance.isNewPlayer && MonoSingleton<UltimateController>.Instance.GameCount < 2) {
                isNormalDiscard = true;
                MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (MonoSingleton<UltimateController>.Instance.enemyCard[0]);

            } else {
                isNormalDiscard = false;
                MonoSingleton<UltimateController>.Instance.gameState = GameStates.EndGame;
                noServerEndResult = gameEnds.Knock;
                NoServerGameEnd (1);
            }

        }

        if (isNormalDiscard) {
            Debug.Log ("normal discard");

            int discardIndex = 0;
            // If no hand card matches the chosen deadwood card's suit and value2, index 10 (the
            // eleventh card) is discarded.
            int sortNumberSelected = 10;

            //gin possiblity
            if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count == 0) {

                // With no deadwood, the card with the highest value2 is added as the candidate.
                // The > test keeps the first of equal values.
                Debug.Log ("normal discard gin possiblity");
                int maxValue = 0;
                GameObject onTable = null;
                for (int i = 0; i < MonoSingleton<UltimateController>.Instance.enemyCard.Count; i++) {
                    if (MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().value2 > maxValue) {
                        maxValue = MonoSingleton<UltimateController>.Instance.enemyCard[i].GetComponent<Cards> ().value2;
                        onTable = MonoSingleton<UltimateController>.Instance.enemyCard[i];
                    }
                }
                MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Add (onTable);
            }

            // Walks the deadwood from the end and discards the first card that is neither next to
            // an equal value2 nor within 2 value2 of another card of its suit. Example: kupa 4,
            // kupa 6, sinek 12 picks sinek 12. With only kupa 4 and kupa 6, kupa 6 is skipped and
            // index 0 is used.
            for (int i = MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count - 1; i >= 0; i--) {
                bool isGoodCard = false;

                // Reaching the first entry picks it, even when it would have been skipped.
                if (i == 0) {
                    discardIndex = 0;
                    break;
                }

                // Equal value2 counts only between adjacent entries, so the sort order decides
                // which pairs are seen.
                if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i - 1].GetComponent<Cards>().value2 == MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards>().value2) {
                    continue;
                }

                if (i != MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count - 1 &&
                  MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i + 1].GetComponent<Cards>().value2 == MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards>().value2) {
                    continue;
                }


                // A same-suit card within 2 value2 could complete a run later, so the card is
                // kept.
                for (int j = MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Count - 1; j >= 0; j--) {
                    if (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[j].GetComponent<Cards>().suit == MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards>().suit &&
                      i != j && Mathf.Abs (MonoSingleton<UltimateController>.Instance.enemyDeadwoods[j].GetComponent<Cards>().value2 - MonoSingleton<UltimateController>.Instance.enemyDeadwoods[i].GetComponent<Cards>().value2) <= 2) {
                        isGoodCard = true;
                        break;
                    }
                }

                if (isGoodCard) {
                    continue;
                }

                discardIndex = i;
                break;
            }


            // Maps the chosen deadwood card back to its position in the hand by suit and value2.
            for (int j = 0; j < MonoSingleton<UltimateController>.Instance.enemyCard.Count; j++) {
                if (MonoSingleton<UltimateController>.Instance.enemyCard[j].GetComponent<Cards>().suit == MonoSingleton<UltimateController>.Instance.enemyDeadwoods[discardIndex].GetComponent<Cards>().suit &&
                  MonoSingleton<UltimateController>.Instance.enemyCard[j].GetComponent<Cards>().value2 == MonoSingleton<UltimateController>.Instance.enemyDeadwoods[discardIndex].GetComponent<Cards>().value2) {
                    sortNumberSelected = j;
                    break;
                }
            }
            // The discarded card is retagged and its collider switched off before it moves to the
            // pile.
            GameObject tmp = MonoSingleton<UltimateController>.Instance.enemyCard[sortNumberSelected];
            tmp.tag = "OnPile";
            tmp.GetComponent<Collider2D> ().enabled = false;
            StartCoroutine (Animating.Interpolate (tmp.transform.localScale.x, 0.5f, 0.5f, (float val) => {
                tmp.transform.localScale = new Vector3 (val, val, 1.0f);
                return AnimationState.Play;
            },
              EaseType.EaseOutCubic));
            // The int overload excludes -9, so the pile tilt is -39 to -10 degrees.
            StartCoroutine (MoveRotateEnemyDiscard (tmp, new Vector3 (4.65f, 1.31f, -10), new Vector3 (0, 0, UnityEngine.Random.Range (-39, -9)), "OnPile", false));
            MonoSingleton<UltimateController>.Instance.discards.Add (tmp);
            MonoSingleton<UltimateController>.Instance.enemyCard.Remove (tmp);
            MonoSingleton<UltimateController>.Instance.enemyDeadwoods.Remove (tmp);
            MonoSingleton<UltimateController>.Instance.DiscardPlace ();
            MonoSingleton<UltimateController>.Instance.WaitCountDown (20, false);
            // State 2 hands the turn to the player, with a fresh 20-second countdown.
            MonoSingleton<UltimateController>.Instance.gameState = 2;
            MonoSingleton<UltimateController>.Instance.StopNoServerGameCountDownenemy ();
            soundManager.Play (audioSources.draw);
        }
        // Runs after every path, including the gin and knock endings, so the round count rises
        // once per enemy discard step.
        _roundCount++;
        MonoSingleton<UltimateController>.Instance.hasOpponentDrewCard = false;
    }



}
