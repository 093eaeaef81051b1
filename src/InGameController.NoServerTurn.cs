/*
 * Runs the local player's turn when no server is involved: a timed-out turn locks input, counts
 * the timeout and, after a short delay, plays a forced move, while the enemy hand is grouped into
 * melds to find its deadwood. WaitNoServerGame saves the interrupted state in oldState, sets
 * gameState to 10 and sets BEKLE, then starts MakeForcedMoveCoroutine. That coroutine passes if
 * the saved state was 0 or 1, and otherwise draws through DrawCardNoServer and discards a random
 * deadwood or hand card. DrawCardNoServer takes the next card from CardArrayShuffle at
 * cardArrayIndex and ends the hand as a tie once the index reaches 52. SortEnemyHand weighs
 * SortSeqEnemy's run-first grouping against SortRepEnemy and stores one of the two orderings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Messaging;
using Facebook.Unity;
using DG.Tweening;
using Facebook.MiniJSON;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class InGameController : MonoBehaviour
{
	/// <summary>
	/// Handles an expired turn timer in the offline game. The fourth call exits the match with
	/// timeoutError set, and earlier calls show how many timeouts remain. It must finish before
	/// MakeForcedMove, because the coroutine reads oldState and expects gameState 10 in order to
	/// take the pass branch.
	/// </summary>
	private void WaitNoServerGame()
	{
		Debug.Log("wait ns");
		HandleUserReportLogs(true);
		timeoutCount += 1;
		
		knockButton.GetComponent<Button>().interactable = false;
		ginButton.GetComponent<Button>().interactable = false;
		sortButton.GetComponent<Button>().interactable = false;
		passButton.GetComponent<Button>().enabled = false;
		
		// States 0 and 1 are the ones MakeForcedMoveCoroutine answers with PassButtonPressed, so
		// the pass animation plays for them; otherwise the visible knock or gin button picks the
		// animation.
		if (UltimateController.Instance.gameState == 0 || UltimateController.Instance.gameState == 1)
		{
			MiddleButtonAnim.Play("PassGo");
		}
		else if (knockButton.activeSelf)
		{
			MiddleButtonAnim.Play("KnockGo");

		}
		else if (ginButton.activeSelf)
		{
			MiddleButtonAnim.Play("GinGo");
		}

		// timeoutCount is not reset in this method, so it counts across turns. For example, on the
		// third call timeoutsLeft is 4 - 3 = 1 and the popup shows it, unless the state is
		// EndGame, 6 or -1. The fourth call exits instead.
		if (timeoutCount==4)
		{
			UltimateController.Instance.timeoutError = true;
			ExitConfirmButtonPressed(false);
		}
		else if (UltimateController.Instance.gameState != GameStates.EndGame && UltimateController.Instance.gameState != 6 && UltimateController.Instance.gameState != -1)
		{
			int timeoutsLeft = 4 - timeoutCount;
			
			notifPopUp.transform.GetChild(1).GetComponent<Text>().text = "You will lost after " + (timeoutsLeft) + " more timeouts";
			notifPopUp.GetComponent<Animator>().Play("Open");
		}
		
		// The interrupted state is saved both here and on UltimateController before gameState is
		// overwritten with 10; the coroutine compares against the local oldState.
		oldState = UltimateController.Instance.gameState;
		UltimateController.Instance.oldState = UltimateController.Instance.gameState;
		UltimateController.Instance.gameState = 10;
		
		// With BEKLE set, DrawCardNoServer spawns the forced draw with its collider off, so the
		// drawn card cannot be touched.
		UltimateController.Instance.BEKLE = true;

		// Every hand card loses its collider. A card caught mid-drag ('Moving') is released and
		// sent back to its slot, using the 10-card layout arrays when the hand holds 10 cards and
		// the 11-card arrays otherwise. Its sorting order of i * 3 + 3 matches the 33 that
		// DrawCardNoServer gives slot 10.
		for (int i = 0, length = UltimateController.Instance.myCards.Count; i < length; i++)
		{
			UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
			if (UltimateController.Instance.myCards[i].tag == "OnHand")
			{
				UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
			}
			else if (UltimateController.Instance.myCards[i].tag == "Moving")
			{
				UltimateController.Instance.myCards[i].GetComponent<BoxCollider2D>().enabled = false;
				UltimateController.Instance.myCards[i].GetComponent<Cards>().touchedObject = null;
				UltimateController.Instance.myCards[i].GetComponent<Cards>()._isTouched = false;
				UltimateController.Instance.holdingCard = false;
				UltimateController.Instance.myCards[i].GetComponent<Cards>().IncreasesortingOrder(i * 3 +3);
                if (UltimateController.Instance.myCards.Count == 10)
                {
                    StartCoroutine(MoveRotateNoLock(UltimateController.Instance.myCards[i], cardPositions[i], cardRotations[i], "OnHand",false,0.1f));
                }
                else
                {
                    StartCoroutine(MoveRotateNoLock(UltimateController.Instance.myCards[i], cardPositions11[i], cardRotations11[i], "OnHand", false, 0.1f));
                }
			}
		}
		// The deck and the top discard stop taking touches while the forced move runs; the Count
		// check avoids indexing an empty discard pile.
		deckCollider.enabled = false;
		if (UltimateController.Instance.discards.Count != 0)
		{
			UltimateController.Instance.discards[UltimateController.Instance.discards.Count - 1].GetComponent<BoxCollider2D>().enabled = false;
		}

		MakeForcedMove();
	}
	
	/// <summary>
	/// Only starts the coroutine, so the caller continues before any card moves.
	/// </summary>
	public void MakeForcedMove()
	{
        StartCoroutine(MakeForcedMoveCoroutine());
	}

    IEnumerator MakeForcedMoveCoroutine()
    {
        Debug.Log("ns make forced move");
        // If gameState leaves 10 during this half-second wait, the pass shortcut below is skipped
        // even when oldState was 0 or 1.
        yield return new WaitForSeconds(0.5f);

        if (UltimateController.Instance.gameState == 10)
        {
            if (oldState == 0 || oldState == 1)
            {
                PassButtonPressed();
                yield break;
            }
        }

        // A 10-card hand draws first. Passing false means CheckScore does not run between the draw
        // and the discard.
        if (UltimateController.Instance.myCards.Count == 10)
        {
            DrawCardNoServer(false);
            // No card came: the deck was exhausted and the draw has ended the hand as a tie, so
            // no discard and no turn end follow.
            if (UltimateController.Instance.myCards.Count == 10)
                yield break;
        }
        
        // With 11 cards, one card is discarded. A hand holding neither 10 nor 11 cards skips both
        // the draw and the discard but still reaches the turn hand-off at the end.
        if(UltimateController.Instance.myCards.Count == 11)
        {
            yield return new WaitForSeconds(0.5f);

            // When deadwoods exist the discard is a random one of them; otherwise it is any random
            // card from the hand.
            if(UltimateController.Instance.deadwoods.Count > 0)
            {
                int randomDead = UnityEngine.Random.Range(0, UltimateController.Instance.deadwoods.Count);
                
                // The loop repeats until the chosen deadwood is neither moving nor marked
                // DontTouch.
                while (UltimateController.Instance.deadwoods[randomDead].CompareTag("Moving")||UltimateController.Instance.deadwoods[randomDead].CompareTag("DontTouch") )
                {
                    randomDead = UnityEngine.Random.Range(0, UltimateController.Instance.deadwoods.Count);
                }
               
                // The chosen deadwood is matched back to its hand position by suit and value2. The
                // last match wins, and indx stays 0 if nothing matches.
                int indx = 0;
                for (int i = 0, length = UltimateController.Instance.myCards.Count; i < length; i++)
                {
                    if (UltimateController.Instance.myCards[i].GetComponent<Cards>().suit == UltimateController.Instance.deadwoods[randomDead].GetComponent<Cards>().suit && UltimateController.Instance.myCards[i].GetComponent<Cards>().value2 == UltimateController.Instance.deadwoods[randomDead].GetComponent<Cards>().value2)
                    {
                        indx = i;
                    }
                }
                
                // Turning the collider off and tagging the card 'OnPile' take it out of touch
                // handling before it moves. cardSortingOrder then grows by 3, so the next discard
                // is drawn above this one.
                UltimateController.Instance.myCards[indx].GetComponent<Collider2D>().enabled = false;
                UltimateController.Instance.myCards[indx].tag = "OnPile";
                
                UltimateController.Instance.myCards[indx].GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
                
                UltimateController.Instance.cardSortingOrder += 3;
                GameObject tempCopy = UltimateController.Instance.myCards[indx];

                UltimateController.Instance.waitForAnim = true;

                // The card joins discards before leaving myCards, and MoveRotateDelete receives
                // the index it held before removal. The move to the pile position starts only
                // while cardArrayIndex is below 51.
                UltimateController.Instance.discards.Add(tempCopy);
                UltimateController.Instance.myCards.Remove(tempCopy);

                if (UltimateController.Instance.cardArrayIndex < 51)
                {
                    StartCoroutine(MoveRotateDelete(indx, tempCopy, new Vector3(4.65f,1.31f,0), new Vector3(0,0,UnityEngine.Random.Range(-39,-9)),false));
                }
            }
            else
            {
                // Same discard steps as the deadwood branch, but the card is picked straight from
                // myCards, so its index is already known.
                int randomDead = UnityEngine.Random.Range(0, UltimateController.Instance.myCards.Count);

                while (UltimateController.Instance.myCards[randomDead].CompareTag("Moving")|| UltimateController.Instance.myCards[randomDead].CompareTag("DontTouch"))
                {
                    randomDead = UnityEngine.Random.Range(0, UltimateController.Instance.myCards.Count);
                }        
                
                UltimateController.Instance.myCards[randomDead].GetComponent<Collider2D>().enabled = false;
                UltimateController.Instance.myCards[randomDead].tag = "OnPile";
                
                UltimateController.Instance.myCards[randomDead].GetComponent<Cards>().IncreasesortingOrder(UltimateController.Instance.cardSortingOrder);
                
                UltimateController.Instance.cardSortingOrder += 3;
                GameObject tempCopy = UltimateController.Instance.myCards[randomDead];

                UltimateController.Instance.waitForAnim = true;

                UltimateController.Instance.discards.Add(tempCopy);
                UltimateController.Instance.myCards.Remove(tempCopy);

                if (UltimateController.Instance.cardArrayIndex < 51)
                {
                    StartCoroutine(MoveRotateDelete(randomDead, tempCopy, new Vector3(4.65f,1.31f,0), new Vector3(0,0,UnityEngine.Random.Range(-39,-9)),false));
                }
            }
        }

        // These steps run after either discard branch and on the path with no discard, but not
        // after the pass or the early tie return above.
        soundManager.Play(audioSources.draw);
        UltimateController.Instance.gameState = 4;
        UltimateController.Instance.StopNoServerGameCountDown();
        NoMoreWaitServer(true);
    }

    /// <summary>
    /// Puts the deck animator back to its 'New State' entry; DrawCardNoServer schedules this 0.3
    /// seconds after each draw.
    /// </summary>
    void AnimCancel()
	{
		deckBase.GetComponent<Animator>().Play("New State");
	}
	
	//noserver
	private void DrawCardNoServer(bool checkScore=true)
	{
		// Draws the next card of the offline deal into the eleventh hand slot, or ends the hand
		// once cardArrayIndex reaches 52. myCards must already hold at least 10 cards, because the
		// first ten are re-based onto the 11-card positions. Passing checkScore as false skips the
		// CheckScore call at the end.
		Debug.Log("ns draw card with index: " + UltimateController.Instance.cardArrayIndex + " and with cardCount: " + UltimateController.Instance.myCards.Count);
		// With the deck exhausted, the hand ends as a tie in state 7. The enemy deadwood with the
		// highest value becomes cardToBeDiscarded; because the comparison is >=, the last of equal
		// values wins, so values 5, 9, 9 pick the second 9.
		if (UltimateController.Instance.cardArrayIndex >= 52)
		{
            UltimateController.Instance.gameState = 7;
            int max = 0;
           
            // If the enemy has no deadwoods, card stays as this new empty GameObject when it is
            // passed to ToNoServerCard; the empty object is destroyed once read.
            GameObject blank = new GameObject();
            GameObject card = blank;
            for (int x = 0; x < UltimateController.Instance.enemyDeadwoods.Count; x++)
            {
                if (UltimateController.Instance.enemyDeadwoods[x].GetComponent<Cards>().value >= max)
                {
                    max = UltimateController.Instance.enemyDeadwoods[x].GetComponent<Cards>().value;
                    card = UltimateController.Instance.enemyDeadwoods[x];
                }
            }
            cardToBeDiscarded = ToNoServerCard(card);
            Destroy(blank);
            noServerEndResult = gameEnds.Tie;
            NoServerGameEnd(-1);
            // noServerTie is cleared only after NoServerGameEnd has run, so that call still sees
            // the previous value.
            noServerTie = false;
			return;
		}
		
		Invoke("AnimCancel",0.3f);
		
		UltimateController.Instance.gameState = 3;
		// The card spawns at the deck position tilted 24 degrees. cardArrayIndex advances at once
		// so the next draw takes the following card, which makes index 51 the last drawable card.
		GameObject tmp = Instantiate(CardArrayShuffle[UltimateController.Instance.cardArrayIndex],new Vector3(-4.65f,0.7f,0),Quaternion.identity);
		tmp.transform.eulerAngles = new Vector3(0,0,24);
		
		UltimateController.Instance.cardArrayIndex += 1;
		
		if(UltimateController.Instance.BEKLE)
			tmp.GetComponent<BoxCollider2D>().enabled = false;
		
		tmp.transform.localPosition = new Vector3(tmp.transform.localPosition.x,tmp.transform.localPosition.y,-1.1f);
		
		// The new card's base position and rotation are set to slot 10 before it moves. Its
		// sorting order of 10 * 3 + 3 = 33 places it above slots 0 to 9, whose orders follow i * 3
		// + 3.
		tmp.GetComponent<Cards>().basePos = cardPositions11[10];
		tmp.GetComponent<Cards>().baseRotation = cardRotations11[10];
		
		tmp.GetComponent<Cards>().IncreasesortingOrder(10 * 3 + 3);

        StartCoroutine(MoveRotate(tmp, cardPositions11[10], cardRotations11[10], "OnHand",false,false,0.1f, false));

		// The card is appended as myCards[10], and cardLeftNumber and its text each fall by one.
		UltimateController.Instance.myCards.Add(tmp);
		UltimateController.Instance.cardLeftNumber--;
		
		cardLeftText.GetComponent<TextMesh>().text = UltimateController.Instance.cardLeftNumber.ToString();
		
		// Only slots 0 to 9 get new bases here, because slot 10 was set on the new card above;
		// this happens before GoCardPlacesFast(true) runs.
		for (int i = 0; i < 10; i++)
		{
			UltimateController.Instance.myCards[i].GetComponent<Cards>().basePos = cardPositions11[i];
			UltimateController.Instance.myCards[i].GetComponent<Cards>().baseRotation = cardRotations11[i];
		}
		GoCardPlacesFast(true);    
		soundManager.Play(audioSources.draw);
		
		// The scale eases from the current x scale to 0.7 over 0.5 seconds with ease-out cubic,
		// keeping the z scale at 1.
		StartCoroutine(Animating.Interpolate(tmp.transform.localScale.x, 0.7f, 0.5f, val =>
		{
			tmp.transform.localScale = new Vector3(val, val, 1);
			return AnimationState.Play;
		}, EaseType.EaseOutCubic));

		if (checkScore)
		{
			CheckScore(-1, false);
		}
	}
	
    /// <summary>
    /// Both scoring passes run first, and on equal scores the SortRepEnemy ordering is kept. When
    /// the sequence grouping wins, SortSeqEnemy runs a second time so enemySets, seqEnemyCards and
    /// enemyDeadwoods again hold its grouping, whatever SortRepEnemy left in them.
    /// </summary>
    public void SortEnemyHand()
    {
        int seqScore = SortSeqEnemy();
        int repScore = SortRepEnemy();
        if (seqScore < repScore)
        {
            SortSeqEnemy();

            UltimateController.Instance.enemyCard = seqEnemyCards;
        }
        else
        {
            UltimateController.Instance.enemyCard = repMEnemyCards;
        }


    }

    /// <summary>
    /// Groups the enemy hand run-first. Same-suit runs of three or more consecutive value2 are
    /// taken out, remaining cards of equal value2 then form sets, and whatever is left is deadwood.
    /// It writes enemySets, seqEnemyCards (melds followed by deadwood) and enemyDeadwoods, and
    /// returns the deadwood card count; enemyCard itself is only read.
    /// </summary>
    private int SortSeqEnemy()
    {
        List<GameObject> used = new List<GameObject>();
        List<List<GameObject>> melds = new List<List<GameObject>>();

        // pool starts with every card and loses run cards as they are found, leaving the
        // candidates for sets. A suit string other than the four listed puts a card in pool only.
        List<GameObject> pool = new List<GameObject>();
        List<GameObject> kupa = new List<GameObject>();
        List<GameObject> maca = new List<GameObject>();
        List<GameObject> karo = new List<GameObject>();
        List<GameObject> sinek = new List<GameObject>();

        List<GameObject> ordered = new List<GameObject>();
        int cnt = UltimateController.Instance.enemyCard.Count;

        for (int i = 0; i < cnt; i++)
        {
            pool.Add(UltimateController.Instance.enemyCard[i]);
            if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "karo")
            {
                karo.Add(UltimateController.Instance.enemyCard[i]);
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "maça")
            {
                maca.Add(UltimateController.Instance.enemyCard[i]);
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "kupa")
            {
                kupa.Add(UltimateController.Instance.enemyCard[i]);
            }
            else if (UltimateController.Instance.enemyCard[i].GetComponent<Cards>().suit == "sinek")
            {
                sinek.Add(UltimateController.Instance.enemyCard[i]);
            }
        }
        // All lists are sorted by sortValue. The run check compares neighbours in that order, so
        // it finds a run only where neighbouring cards in sortValue order differ by exactly one in
        // value2.
        pool.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        kupa.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        maca.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        karo.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });
        sinek.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        // j walks forward while value2 rises by exactly one, and j - i >= 2 means three or more
        // cards. For example, value2 3, 4, 5, 8 gives i = 0 and j = 2, a run of three, and i jumps
        // to j so the loop resumes at 8. The same block repeats for maca, karo and sinek.
        cnt = kupa.Count;
        for (int i = 0; i < cnt; i++)
        {
            int j = i;
            while (j < cnt - 1)
            {
                if (kupa[j].GetComponent<Cards>().value2 + 1 == kupa[j + 1].GetComponent<Cards>().value2)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }
            if (j - i >= 2)
            {
                List<GameObject> run = new List<GameObject>();
                for (int k = i; k <= j; k++)
                {
                    run.Add(kupa[k]);
                    used.Add(kupa[k]);
                    pool.Remove(kupa[k]);
                }
                melds.Add(run);
                i = j;
            }
        }
        // Run cards leave the suit list only after the scan, so indices stay valid during it.
        for (int i = 0; i < used.Count; i++)
        {
            kupa.Remove(used[i]);
        }

        used = new List<GameObject>();
        cnt = maca.Count;
        for (int i = 0; i < cnt; i++)
        {
            int j = i;
            while (j < cnt - 1)
            {
                if (maca[j].GetComponent<Cards>().value2 + 1 == maca[j + 1].GetComponent<Cards>().value2)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }
            if (j - i >= 2)
            {
                List<GameObject> run = new List<GameObject>();
                for (int k = i; k <= j; k++)
                {
                    run.Add(maca[k]);
                    used.Add(maca[k]);
                    pool.Remove(maca[k]);
                }
                melds.Add(run);
                i = j;
            }
        }
        for (int i = 0; i < used.Count; i++)
        {
            maca.Remove(used[i]);
        }

        used = new List<GameObject>();
        cnt = karo.Count;
        for (int i = 0; i < cnt; i++)
        {
            int j = i;
            while (j < cnt - 1)
            {
                if (karo[j].GetComponent<Cards>().value2 + 1 == karo[j + 1].GetComponent<Cards>().value2)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }
            if (j - i >= 2)
            {
                List<GameObject> run = new List<GameObject>();
                for (int k = i; k <= j; k++)
                {
                    run.Add(karo[k]);
                    used.Add(karo[k]);
                    pool.Remove(karo[k]);
                }
                melds.Add(run);
                i = j;
            }
        }
        for (int i = 0; i < used.Count; i++)
        {
            karo.Remove(used[i]);
        }

        used = new List<GameObject>();
        cnt = sinek.Count;
        for (int i = 0; i < cnt; i++)
        {
            int j = i;
            while (j < cnt - 1)
            {
                if (sinek[j].GetComponent<Cards>().value2 + 1 == sinek[j + 1].GetComponent<Cards>().value2)
                {
                    j++;
                }
                else
                {
                    break;
                }
            }
            if (j - i >= 2)
            {
                List<GameObject> run = new List<GameObject>();
                for (int k = i; k <= j; k++)
                {
                    run.Add(sinek[k]);
                    used.Add(sinek[k]);
                    pool.Remove(sinek[k]);
                }
                melds.Add(run);
                i = j;
            }
        }
        for (int i = 0; i < used.Count; i++)
        {
            sinek.Remove(used[i]);
        }

        used = new List<GameObject>();
        // j counts how many cards from i onward share pool[i]'s value2. pool is not shrunk during
        // this scan; cards going into sets are gathered in used instead, so indices stay stable.
        cnt = pool.Count;
        for (int i = 0; i < cnt; i++)
        {
            int j = i;
            while (j < cnt)
            {
                if (pool[i].GetComponent<Cards>().value2 == pool[j].GetComponent<Cards>().value2) { j++; }
                else { break; }
            }
            // With exactly two of a rank, a third card is borrowed from the first or last card of
            // a run of four or more, which still leaves a run of three. For example, run 5-6-7-8
            // plus two loose 8s becomes run 5-6-7 and a set of three 8s. If no such run exists,
            // the pair stays deadwood.
            if (j - i == 2)
            {
                int len = melds.Count;
                for (int a = 0; a < len; a++)
                {
                    int meldSize = melds[a].Count;
                    if (meldSize >= 4)
                    {
                        if (melds[a][0].GetComponent<Cards>().value2 == pool[i].GetComponent<Cards>().value2)
                        {
                            List<GameObject> templist = new List<GameObject>();
                            GameObject newgo = melds[a][0];
                            melds[a].Remove(newgo);
                            templist.Add(newgo);
                            for (int t = i; t < j; t++)
                            {
                                templist.Add(pool[t]);
                                used.Add(pool[t]);
                            }
                            melds.Add(templist);
                            break;
                        }
                        else if (melds[a][meldSize - 1].GetComponent<Cards>().value2 == pool[i].GetComponent<Cards>().value2)
                        {
                            List<GameObject> templist = new List<GameObject>();
                            GameObject newgo = melds[a][meldSize - 1];
                            melds[a].Remove(newgo);
                            templist.Add(newgo);
                            for (int t = i; t < j; t++)
                            {
                                templist.Add(pool[t]);
                                used.Add(pool[t]);
                            }
                            melds.Add(templist);
                            break;
                        }
                    }
                }
            }
            else if (j - i >= 3)
            {
                List<GameObject> readyList = new List<GameObject>();
                for (int k = i; k < j; k++)
                {
                    readyList.Add(pool[k]);
                    used.Add(pool[k]);
                }
                melds.Add(readyList);
                i = j - 1;
            }
        }

        // Set cards are taken out of their suit lists here, so the suit lists end up holding only
        // deadwood.
        for (int i = 0; i < used.Count; i++)
        {
            if (used[i].GetComponent<Cards>().suit == "kupa")
            {
                kupa.Remove(used[i]);
            }
            else if (used[i].GetComponent<Cards>().suit == "maça")
            {
                maca.Remove(used[i]);
            }
            else if (used[i].GetComponent<Cards>().suit == "karo")
            {
                karo.Remove(used[i]);
            }
            else if (used[i].GetComponent<Cards>().suit == "sinek")
            {
                sinek.Remove(used[i]);
            }
        }

        // enemySets receives this same melds list rather than a copy. ordered lists the meld cards
        // first, meld by meld.
        enemySets = melds;
        for (int i = 0, length = melds.Count; i < length; i++)
        {
            for (int j = 0, length2 = melds[i].Count; j < length2; j++)
            {
                ordered.Add(melds[i][j]);
            }
        }
        // baglıPuan counts deadwood cards, not their point values: ten cards holding one run of
        // three and one set of three return 4.
        int baglıPuan = 0;

        List<GameObject> deadwoods = new List<GameObject>();
        cnt = kupa.Count;
        baglıPuan += cnt;
        for (int i = 0; i < cnt; i++)
        {
            deadwoods.Add(kupa[i]);
        }
        cnt = maca.Count;
        baglıPuan += cnt;
        for (int i = 0; i < cnt; i++)
        {
            deadwoods.Add(maca[i]);
        }
        cnt = karo.Count;
        baglıPuan += cnt;
        for (int i = 0; i < cnt; i++)
        {
            deadwoods.Add(karo[i]);
        }
        cnt = sinek.Count;
        baglıPuan += cnt;
        for (int i = 0; i < cnt; i++)
        {
            deadwoods.Add(sinek[i]);
        }

        deadwoods.Sort(delegate (GameObject p1, GameObject p2) { return p1.GetComponent<Cards>().sortValue.CompareTo(p2.GetComponent<Cards>().sortValue); });

        cnt = deadwoods.Count;
        for (int i = 0; i < cnt; i++)
        {
            ordered.Add(deadwoods[i]);
        }

        // enemyDeadwoods is replaced by this list, which DrawCardNoServer reads to pick
        // cardToBeDiscarded when the deck runs out.
        seqEnemyCards = ordered;
        UltimateController.Instance.enemyDeadwoods = deadwoods;
        return baglıPuan;
    }
}
