/*
 * Runs the end-of-round display. It lays out both final hands in two rows, replays lay-offs by
 * sliding each player's leftover cards onto the other player's groups, then animates the score
 * bubbles. EndCoroutine builds the rows through InstantiateEndCards and fills the shared lists
 * mySets, enemySetsEnd, myDeadwoods and enemyDeadwoodsEnd, which DetailedScore reads to place the
 * two deadwood bubbles. The score steps are chained by Invoke and Interpolate callbacks:
 * DetailedScore, then InitiateScores, then GinAnim and GinAnimHelper for Gin or Undercut, then
 * AddScores and AnimStart. Round data comes from packet103 on the UltimateController singleton,
 * and the field scoreInstantiated carries the merged bubble from one step to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class InGameController : MonoBehaviour
{
    /// <summary>
    /// Shows each player's deadwood total in a bubble next to their row and starts the chain that
    /// merges the two bubbles. The end cards must already be laid out, because the bubble positions
    /// are read from the card lists.
    /// </summary>
    private void DetailedScore()
    {
        // Puts the special label and value back at their starting spots, because GinAnim and
        // GinAnimHelper move them during a round end.
        specialDetailedScoreValue.transform.position = specialScoreValueInitPos;
        specialDetailedScoreInfo.transform.position = specialScoreInfoInitPos;

        int myScore = 0;
        int enemyScore = 0;
        // Face cards count 10 and every other card counts its rank: ranks 1, 12 and 7 give 1 + 10
        // + 7 = 18.
        for (var i = 0; i < MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.deadwoods.Count; i++)
        {
            myScore += MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.deadwoods[i].rank > 10
                ? 10
                : MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.deadwoods[i].rank;
        }

        for (var i = 0; i < MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.deadwoods.Count; i++)
        {
            enemyScore += MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.deadwoods[i].rank > 10
                ? 10
                : MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.deadwoods[i].rank;
        }

        Vector3 posEnemy;
        // With no leftover enemy cards, the bubble takes the height of the last card of the last
        // enemy group. Its x is pinned to 1470/1920 of the screen width, so 980 px on a 1280 px
        // screen. This case needs at least one enemy group.
        if (enemyDeadwoodsEnd.Count == 0)
        {
            Vector3 pos = enemySetsEnd[enemySetsEnd.Count - 1][enemySetsEnd[enemySetsEnd.Count - 1].Count - 1].transform
                        .position;
            // Abs keeps the point in the upper half, by the opponent's row. The player's branch
            // below forces it negative instead.
            pos = new Vector3(pos.x, Mathf.Abs(pos.y), pos.z);
            // The world point is turned into a screen point because the bubble is a UI object
            // placed by screen position.
            posEnemy = Camera.main.WorldToScreenPoint(pos);
            posEnemy = new Vector3((1470f * Screen.width) / 1920f, posEnemy.y, posEnemy.z);
        }
        else
        {
            // Otherwise the bubble sits over the middle leftover card: with 5 cards, index 5 / 2 =
            // 2.
            Vector3 pos = enemyDeadwoodsEnd[enemyDeadwoodsEnd.Count / 2].transform.position;
            pos = new Vector3(pos.x, Mathf.Abs(pos.y), pos.z);
            posEnemy = Camera.main.WorldToScreenPoint(pos);
        }

        enemyDetailedScores.transform.position = posEnemy;
        // The number label is the first child of the bubble's first child, the same layout used
        // for every bubble in this class.
        enemyDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = enemyScore.ToString();
        enemyDetailedScores.gameObject.SetActive(true);

        Vector3 posMe;
        if (myDeadwoods.Count == 0)
        {
            // Mirrors the enemy branch with y forced negative, so the bubble sits by the bottom
            // row. It needs at least one player group when there are no leftover cards.
            Vector3 pos = mySets[mySets.Count - 1][mySets[mySets.Count - 1].Count - 1].transform.position;
            pos = new Vector3(pos.x, -Mathf.Abs(pos.y), pos.z);
            posMe = Camera.main.WorldToScreenPoint(pos);
            posMe = new Vector3((1470f * Screen.width) / 1920f, posMe.y, posMe.z);
        }
        else
        {
            Vector3 pos = myDeadwoods[myDeadwoods.Count / 2].transform.position;
            pos = new Vector3(pos.x, -Mathf.Abs(pos.y), pos.z);
            posMe = Camera.main.WorldToScreenPoint(pos);
        }

        playerDetailedScores.transform.position = posMe;
        playerDetailedScores.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = myScore.ToString();
        playerDetailedScores.gameObject.SetActive(true);

        enemyDetailedScores.GetComponent<Animator>().Play("FadeBounce");
        playerDetailedScores.GetComponent<Animator>().Play("FadeBounce");

        // InitiateScores runs a second later, so deadwoodScores, set on the next line, is ready
        // before it is read there.
        Invoke("InitiateScores", 1);
        // The merged bubble shows the gap between the totals: 18 against 5 gives 13.
        deadwoodScores = Mathf.Abs(enemyScore - myScore);
    }

    /// <summary>
    /// Slides both bubbles over 0.5 s toward the point halfway between them. On arrival it replaces
    /// them with one merged bubble showing deadwoodScores.
    /// </summary>
    private void InitiateScores()
    {
        // midPoint is a field so both callbacks read the same target on every step.
        midPoint = (playerDetailedScores.transform.position + enemyDetailedScores.transform.position) / 2;
        StartCoroutine(Animating.Interpolate
        (
            playerDetailedScores.transform.position,
            midPoint,
            0.5f,
            v3 =>
            {
                playerDetailedScores.transform.position = v3;

                // Only one of the two callbacks merges. This one acts when the local player did
                // not win, and the one below acts when they did. onePass is cleared after the
                // merge, so it cannot happen twice. The merge happens within 0.1 units of the
                // midpoint and never while midPoint is the origin.
                if (midPoint != new Vector3(0,0,0) && Vector3.Distance(v3, midPoint) <= 0.1f && MonoSingleton<UltimateController>.Instance.packet103.winner != MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId && onePass)
                {
                    //Score Added Here For The Other Guy
                    if (MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Gin || MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Undercut)
                    {
                        // Gin and Undercut first show their label in GinAnim, which leads on to
                        // AddScores. Every other ending goes to AddScores directly.
                        Invoke("GinAnim", 0.5f);
                    }
                    else
                    {
                        Invoke("AddScores", 1f);
                    }

                    // The merged bubble is a copy of the player bubble at that bubble's current
                    // place. It is parented to canvasEnd at sibling index 3, which sets its draw
                    // order among the canvas children.
                    scoreInstantiated = Instantiate(playerDetailedScores.gameObject, playerDetailedScores.transform.position, Quaternion.identity);
                    scoreInstantiated.transform.SetParent(canvasEnd.transform);
                    scoreInstantiated.transform.SetSiblingIndex(3);
                    scoreInstantiated.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite) Resources.Load("circle_score_green", typeof(Sprite));
                    scoreInstantiated.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = deadwoodScores.ToString();
                    enemyDetailedScores.GetComponent<Animator>().Play("Fade");
                    playerDetailedScores.GetComponent<Animator>().Play("Fade");
                    scoreInstantiated.GetComponent<Animator>().Play("FadeBounce");
                    onePass = false;
                    scoreInstantiated.name = "ScoreInstantiated";
                    return AnimationState.Finish;
                }

                return AnimationState.Play;
            }));

        StartCoroutine(Animating.Interpolate
        (
            enemyDetailedScores.transform.position,
            midPoint,
            0.5f,
            v3 =>
            {
                enemyDetailedScores.transform.position = v3;

                // Mirrors the callback above for a local win. It still copies
                // playerDetailedScores, which has been sliding toward the same midpoint.
                if (midPoint != new Vector3(0, 0, 0) && Vector3.Distance(v3, midPoint) <= 0.1f && MonoSingleton<UltimateController>.Instance.packet103.winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId && onePass)
                {
                    if (MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Gin || MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Undercut)
                    {
                        Invoke("GinAnim", 0.5f);
                    }
                    else
                    {
                        Invoke("AddScores", 1f);
                    }

                    Debug.Log("scoreInstantiated is instantiated");
                    scoreInstantiated = Instantiate(playerDetailedScores.gameObject, playerDetailedScores.transform.position, Quaternion.identity);
                    scoreInstantiated.transform.SetParent(canvasEnd.transform);
                    scoreInstantiated.transform.SetSiblingIndex(3);
                    scoreInstantiated.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("circle_score_green", typeof(Sprite));
                    scoreInstantiated.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = deadwoodScores.ToString();
                    enemyDetailedScores.GetComponent<Animator>().Play("Fade");
                    playerDetailedScores.GetComponent<Animator>().Play("Fade");
                    scoreInstantiated.GetComponent<Animator>().Play("FadeBounce");
                    onePass = false;
                    scoreInstantiated.name = "ScoreInstantiated";
                    return AnimationState.Finish;
                }

                return AnimationState.Play;
            }));
    }

    /// <summary>
    /// Shows the Gin or Undercut label and its value at the height of the winner's bubble. The x is
    /// kept from the starting spots restored in DetailedScore. GinAnimHelper is then invoked a
    /// second later.
    /// </summary>
    private void GinAnim()
    {
        if (MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId == MonoSingleton<UltimateController>.Instance.packet103.winner)
        {
            specialDetailedScoreInfo.transform.position = new Vector3(specialDetailedScoreInfo.transform.position.x, playerDetailedScores.transform.position.y, specialDetailedScoreInfo.transform.position.z);
            specialDetailedScoreValue.transform.position = new Vector3(specialDetailedScoreValue.transform.position.x, playerDetailedScores.transform.position.y, specialDetailedScoreValue.transform.position.z);
        }
        else
        {
            specialDetailedScoreInfo.transform.position = new Vector3(specialDetailedScoreInfo.transform.position.x, enemyDetailedScores.transform.position.y, specialDetailedScoreInfo.transform.position.z);
            specialDetailedScoreValue.transform.position = new Vector3(specialDetailedScoreValue.transform.position.x, enemyDetailedScores.transform.position.y, specialDetailedScoreValue.transform.position.z);
        }

        // Any ending other than Undercut gets the Gin label. In this class GinAnim is only invoked
        // for those two endings.
        if (MonoSingleton<UltimateController>.Instance.packet103.endResult == gameEnds.Undercut)
        {
            specialDetailedScoreInfo.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Undercut";
        }
        else
        {
            specialDetailedScoreInfo.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Gin";
        }

        specialDetailedScoreInfo.gameObject.SetActive(true);
        specialDetailedScoreValue.gameObject.SetActive(true);

        specialDetailedScoreInfo.GetComponent<Animator>().Play("FadeBounce");
        specialDetailedScoreValue.GetComponent<Animator>().Play("FadeBounce");

        Invoke("GinAnimHelper", 1f);
    }

    /// <summary>
    /// Flies the special value into the merged bubble. On arrival it switches the bubble's number
    /// and invokes AddScores.
    /// </summary>
    private void GinAnimHelper()
    {
        // Returns the merged bubble's Animator to New State before the value arrives, so
        // FadeBounce can play again on arrival.
        scoreInstantiated.GetComponent<Animator>().Play("New State");
        StartCoroutine(Animating.Interpolate
        (
            specialDetailedScoreValue.transform.position,
            scoreInstantiated.transform.position,
            0.5f,
            v3 =>
            {
                specialDetailedScoreValue.transform.position = v3;

                // Arrival is tested with Vector3 equality, which in Unity allows only a tiny
                // tolerance. The target is read from scoreInstantiated on every step. This
                // callback never returns Finish.
                if (v3 == scoreInstantiated.transform.position)
                {
                    // The number becomes the score of the last entry in packet103.rounds, so
                    // rounds must not be empty.
                    scoreInstantiated.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = MonoSingleton<UltimateController>.Instance.packet103.rounds[MonoSingleton<UltimateController>.Instance.packet103.rounds.Count - 1].score.ToString();
                    specialDetailedScoreInfo.GetComponent<Animator>().Play("Fade");
                    specialDetailedScoreValue.GetComponent<Animator>().Play("Fade");
                    scoreInstantiated.GetComponent<Animator>().Play("FadeBounce");
                    Invoke("AddScores", 1f);
                }

                return AnimationState.Play;

            }, EaseType.EaseOutCubic));
    }

    /// <summary>
    /// Moves the merged bubble onto the score text of the last round's winner. On arrival it writes
    /// both running totals and starts the sparkle 0.2 s later.
    /// </summary>
    private void AddScores()
    {
        Vector3 dest = new Vector3(0f, 0f, 0f);
        int roundCount = MonoSingleton<UltimateController>.Instance.packet103.rounds.Count;
        // Uses rounds[roundCount - 1].winner, not packet103.winner. There must be at least one
        // round, or roundCount - 1 is -1 and throws.
        if (MonoSingleton<UltimateController>.Instance.packet103.rounds[roundCount - 1].winner == MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId)
        {
            // The target is the first child of the score text, not the text itself.
            dest = endScreenPlayerScoreText.transform.GetChild(0).position;
        }
        else
        {
            dest = endScreenEnemyScoreText.transform.GetChild(0).position;
        }
        StartCoroutine(Animating.Interpolate
        (
            scoreInstantiated.transform.position,
            dest,
            0.5f,
            v3 =>
            {
                scoreInstantiated.transform.position = v3;
                // dest starts at the origin, but both branches above replace it, so the origin
                // check only blocks a target that itself sits at the origin.
                if (dest != new Vector3(0f, 0f, 0f) && Vector3.Distance(v3, dest) <= 0.1f)
                {
                    // Both totals come from UltimateController and are written with a trailing
                    // space.
                    endScreenPlayerScoreText.text = MonoSingleton<UltimateController>.Instance.myEndScore + " ";
                    endScreenEnemyScoreText.text = MonoSingleton<UltimateController>.Instance.oppoEndScore + " ";
                    Invoke("AnimStart", 0.2f);
                    return AnimationState.Finish;
                }

                return AnimationState.Play;

            }, EaseType.EaseOutCubic));
    }

    /// <summary>
    /// Last step of the score chain.
    /// </summary>
    void AnimStart()
    {
        scoreInstantiated.GetComponent<Animator>().Play("Sparkle");
    }

    /// <summary>
    /// Lays out both hands. For any result except Tie, it then waits 1.5 s and replays every
    /// lay-off one card at a time. Each pass copies one laid-off card from handAfterLayoff into
    /// handBeforeLayoff and repeats the same group until the two sizes match.
    /// </summary>
    private IEnumerator EndCoroutine(int sec)
    {
        // -1 lays the player's hand along the bottom row, and 1 lays the opponent's hand along the
        // top.
        InstantiateEndCards(MonoSingleton<UltimateController>.Instance.packet103.me, -1);
        InstantiateEndCards(MonoSingleton<UltimateController>.Instance.packet103.opponent, 1);
        ArrangeTextPositions();
        
        if (MonoSingleton<UltimateController>.Instance.packet103.endResult != gameEnds.Tie)
        {
            yield return new WaitForSeconds(1.5f);

            Debug.Log("işleme kısmı");
            // Player's groups: any opponent leftover card laid off onto them is found among
            // enemyDeadwoodsEnd and slid into place.
            for (var i = 0; i < MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets.Count; i++)
            {
                int aftersize = MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i].Count;
                // Equal sizes mean nothing was laid off on this group, or every lay-off has
                // already been replayed.
                if (aftersize == MonoSingleton<UltimateController>.Instance.packet103.me.handBeforeLayoff.sets[i].Count)
                {
                    continue;
                }

                // A different first card means cards went on the front. Example: before 5-6-7,
                // after 3-4-5-6-7. The front object is the 5 at z = 2, so index = 1 picks the 4.
                // On the next pass the front object is that 4 at z = 1, so index = 0 picks the 3.
                // After that the fronts match and the sizes are equal.
                if (MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][0].cardId !=
                    MonoSingleton<UltimateController>.Instance.packet103.me.handBeforeLayoff.sets[i][0].cardId)
                {
                    var index = 0;
                    for (var z = 0; z < aftersize; z++)
                    {
                        if (MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][z]
                                .cardId == mySets[i][0].GetComponent<Cards>().cardId)
                        {
                            index = z - 1;
                            break;
                        }
                    }

                    // The laid-off card is matched by cardId among the opponent's leftover
                    // objects, and null entries are skipped.
                    for (var t = 0; t < enemyDeadwoodsEnd.Count; t++)
                    {
                        if (enemyDeadwoodsEnd[t] == null)
                        {
                            continue;
                        }

                        if (MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][index]
                                .cardId == enemyDeadwoodsEnd[t].GetComponent<Cards>().cardId)
                        {
                            // The value passed to IncreasesortingOrder is 3 below the front card's
                            // renderer order, one neighbour step of 3 as set in
                            // InstantiateEndCards.
                            var sortingOrderBelow = mySets[i][0].transform.GetChild(0).GetComponent<Renderer>().sortingOrder - 3;

                            if (mySets[i] == null)
                                continue;

                            if (mySets[i][0] == null)
                                continue;

                            // Keeps the up-down pattern going. A neighbour at -2.8 (at most -2.6)
                            // gives -2.5, and a neighbour at -2.5 gives -2.8.
                            float y = mySets[i][0].transform.localPosition.y <= -2.6f ? -2.5f : -2.8f;
                            enemyDeadwoodsEnd[t].GetComponent<Cards>().IncreasesortingOrder(sortingOrderBelow);
                            // The card lands 0.5 left of the front card, one slot of the row
                            // spacing.
                            StartCoroutine(MoveRotateNoLock(enemyDeadwoodsEnd[t],
                                new Vector3(mySets[i][0].transform.localPosition.x - 0.5f, y, 0),
                                new Vector3(0, 0, 0), "EndCard", false, 0.1f));

                            // Inserting the object at the front makes it mySets[i][0], which the
                            // next pass searches for.
                            mySets[i].Insert(0, enemyDeadwoodsEnd[t]);
                            break;
                        }
                    }


                    // The data copy keeps handBeforeLayoff in step with the shown cards, so the
                    // size and first-card tests move forward.
                    MonoSingleton<UltimateController>.Instance.packet103.me.handBeforeLayoff.sets[i].Insert(0,
                        MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][index]);
                    // Stepping i back reruns this group on the next pass.
                    i--;
                }
                else
                {
                    // Otherwise the cards went on the end. count is how many are left to place,
                    // and aftersize - count is the first of them. Example: before 5-6-7, after
                    // 5-6-7-8-9. count = 2 picks index 3, the 8, placed right of index 2, the 7.
                    // On the next pass count = 1 picks the 9, placed beside the 8.
                    int count = MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i].Count -
                                MonoSingleton<UltimateController>.Instance.packet103.me.handBeforeLayoff.sets[i].Count;

                    for (var t = 0; t < enemyDeadwoodsEnd.Count; t++)
                    {
                        if (enemyDeadwoodsEnd[t] == null)
                        {
                            continue;
                        }

                        if (MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][aftersize - count]
                                .cardId == enemyDeadwoodsEnd[t].GetComponent<Cards>().cardId)
                        {
                            int sortingOrderCount = (mySets[i][aftersize - (count + 1)]).transform.GetChild(0)
                                .GetComponent<Renderer>().sortingOrder;
                            // 3 above the neighbour, so the added card gets the next step in the
                            // ordering.
                            sortingOrderCount += 3;

                            if (mySets[i] == null)
                                continue;

                            if (mySets[i][aftersize - (count + 1)] == null)
                                continue;

                            float y = mySets[i][aftersize - (count + 1)].transform.localPosition.y <= -2.6f ? -2.5f : -2.8f;
                            enemyDeadwoodsEnd[t].GetComponent<Cards>().IncreasesortingOrder(sortingOrderCount);

                            // The card lands 0.5 right of its neighbour.
                            StartCoroutine(MoveRotateNoLock(enemyDeadwoodsEnd[t],
                                new Vector3(
                                    mySets[i][aftersize - (count + 1)].transform.localPosition.x + 0.5f, y,
                                    0),
                                new Vector3(0, 0, 0), "EndCard", false, 0.1f));
                            // Appending the object makes it the neighbour for the next card placed
                            // on this end.
                            mySets[i].Add(enemyDeadwoodsEnd[t]);
                        }
                    }

                    // Adding the placed card's data lowers count by one for the next pass.
                    MonoSingleton<UltimateController>.Instance.packet103.me.handBeforeLayoff.sets[i].Add(
                        MonoSingleton<UltimateController>.Instance.packet103.me.handAfterLayoff.sets[i][
                            aftersize - count]);
                    i--;
                }
            }

            // The same replay for the opponent's groups, moving the player's leftover objects from
            // myDeadwoods.
            for (var i = 0; i < MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets.Count; i++)
            {
                int aftersize = MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i].Count;
                if (aftersize == MonoSingleton<UltimateController>.Instance.packet103.opponent.handBeforeLayoff.sets[i].Count)
                {
                    continue;
                }

                if (MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][0].cardId !=
                    MonoSingleton<UltimateController>.Instance.packet103.opponent.handBeforeLayoff.sets[i][0].cardId)
                {
                    int index = 0;
                    for (var z = 0; z < aftersize; z++)
                    {
                        if (MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][z]
                                .cardId == enemySetsEnd[i][0].GetComponent<Cards>().cardId)
                        {
                            index = z - 1;
                            break;
                        }
                    }

                    for (var t = 0; t < myDeadwoods.Count; t++)
                    {
                        if (myDeadwoods[t] == null)
                        {
                            continue;
                        }

                        if (MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][index]
                                .cardId == myDeadwoods[t].GetComponent<Cards>().cardId)
                        {
                            var sortingOrderBelow = (enemySetsEnd[i][0]).transform.GetChild(0)
                                .GetComponent<Renderer>().sortingOrder - 3;

                            if (enemySetsEnd[i] == null)
                                continue;

                            if (enemySetsEnd[i][0] == null)
                                continue;

                            // The top row mirrors the bottom one. A neighbour at 2.5 (at most 2.6)
                            // gives 2.8, and a neighbour at 2.8 gives 2.5.
                            float y = enemySetsEnd[i][0].transform.localPosition.y <= 2.6f ? 2.8f : 2.5f;
                            myDeadwoods[t].GetComponent<Cards>().IncreasesortingOrder(sortingOrderBelow);

                            StartCoroutine(MoveRotateNoLock(myDeadwoods[t],
                                new Vector3(
                                    enemySetsEnd[i][0].transform.localPosition.x - 0.5f, y, 0),
                                new Vector3(0, 0, 0), "EndCard", false, 0.1f));
                            enemySetsEnd[i].Insert(0, myDeadwoods[t]);

                            break;
                        }
                    }

                    MonoSingleton<UltimateController>.Instance.packet103.opponent.handBeforeLayoff.sets[i].Insert(0,
                        MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][index]);
                    i--;
                }
                else
                {
                    int count = MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i].Count -
                                MonoSingleton<UltimateController>.Instance.packet103.opponent.handBeforeLayoff.sets[i].Count;

                    for (var t = 0; t < myDeadwoods.Count; t++)
                    {
                        if (myDeadwoods[t] == null)
                        {
                            continue;
                        }

                        if (MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][aftersize - count]
                                .cardId == myDeadwoods[t].GetComponent<Cards>().cardId)
                        {
                            int sortingOrderCount = (enemySetsEnd[i][aftersize - (count + 1)]).transform.GetChild(0)
                                .GetComponent<Renderer>().sortingOrder;
                            sortingOrderCount += 3;

                            if (enemySetsEnd[i] == null)
                                continue;

                            if (enemySetsEnd[i][aftersize - (count + 1)] == null)
                                continue;

                            float y = enemySetsEnd[i][aftersize - (count + 1)].transform.localPosition.y <= 2.6f ? 2.8f : 2.5f;
                            myDeadwoods[t].GetComponent<Cards>().IncreasesortingOrder(sortingOrderCount);

                            StartCoroutine(MoveRotateNoLock(myDeadwoods[t],
                                new Vector3(
                                    enemySetsEnd[i][aftersize - (count + 1)].transform.localPosition.x + 0.5f, y,
                                    0),
                                new Vector3(0, 0, 0), "EndCard", false, 0.1f));
                            enemySetsEnd[i].Add(myDeadwoods[t]);
                        }
                    }

                    MonoSingleton<UltimateController>.Instance.packet103.opponent.handBeforeLayoff.sets[i].Add(
                        MonoSingleton<UltimateController>.Instance.packet103.opponent.handAfterLayoff.sets[i][
                            aftersize - count]);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Creates one card object per card in handBeforeLayoff, groups first and leftover cards after,
    /// and moves each into its row. For upDown -1 it fills mySets and myDeadwoods, and for 1 it
    /// fills enemySetsEnd and enemyDeadwoodsEnd. slot is the running position in half-units of x,
    /// shared by the groups, the gaps and the leftover cards.
    /// </summary>
    private void InstantiateEndCards(PlayerEndState player, int upDown)
    {
        float slot = 0;
        int zigzag = 0;
        int orderInLayer = 0;

        for (var j = 0; j < player.handBeforeLayoff.sets.Count; j++)
        {

            // Each group gets its own list in handBeforeLayoff order, so EndCoroutine can index
            // mySets[i] and enemySetsEnd[i] alongside sets[i].
            List<GameObject> cardsInSet = new List<GameObject>();
            for (var i = 0; i < player.handBeforeLayoff.sets[j].Count; i++)
            {
                var sortingOrder = 3 * slot;
                // CardArray holds 13 cards per suit, with suit and rank counted from 1: suit 2,
                // rank 5 gives (2 - 1) * 13 + 5 - 1 = 17. Each card starts at y = 7 * upDown, off
                // the row on its side.
                var card = Instantiate(
                    CardArray[(player.handBeforeLayoff.sets[j][i].suit - 1) * 13 +
                              player.handBeforeLayoff.sets[j][i].rank - 1],
                    new Vector3(0, 7 * upDown, 0), Quaternion.identity);

                card.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                card.GetComponent<BoxCollider2D>().enabled = false;
                // The value rises by 3 per slot from 6003, and a half slot is cut off: slot 6.5
                // gives 19 + 6003 = 6022.
                card.GetComponent<Cards>().IncreasesortingOrder((int)sortingOrder + 6000 + 3);
                card.GetComponent<Cards>().cardId = player.handBeforeLayoff.sets[j][i].cardId;

                // Cards alternate 0.15 above and below the row line: zigzag is even for +0.15 and
                // odd for -0.15. zigzag resets at each group so every group starts high.
                var dest = upDown * 2.65f + Mathf.Pow(-1, zigzag) * 0.15f;

                // x = -5.1 + slot / 2, so slots 0, 1 and 2 land at -5.1, -4.6 and -4.1. The last
                // argument grows by 1/30 per card, starting at -1/30 for the first.
                StartCoroutine(MoveRotateNoLock(card, new Vector3(-5.1f + slot * 1f / 2f, dest, 0), new Vector3(0, 0, 0), "EndCard", true, (float) orderInLayer * 2 / 60 - 1f / 30f));
                slot += 1;
                zigzag += 1;
                orderInLayer += 1;

                cardsInSet.Add(card);
            }
            if (upDown == -1)
            {
                mySets.Add(cardsInSet);
            }
            else
            {
                enemySetsEnd.Add(cardsInSet);
            }

            // The gap after each group: a group in slots 0 to 2 leaves slot at 3, and this raises
            // it to 6.5, so the next group starts at x = -1.85.
            slot += 3.5f;
            zigzag = 0;
        }

        // One group of three leaves slot at 6.5, and the padding makes it 7. The divider then goes
        // at -5.1 + 3.5 - 1.25 = -2.85, and the first leftover card at -1.6, 1.25 to its right.
        // With no groups the divider is at -6.1.
        slot += 0.5f;
        //End Padding
        if (upDown == -1)
        {
            LineMe.transform.localPosition = new Vector3(-5.1f + slot * 1f / 2f - 1.25f, LineMe.transform.localPosition.y,
                LineMe.transform.localPosition.z);
        }
        else
        {
            LineEnemy.transform.localPosition = new Vector3(-5.1f + slot * 1f / 2f - 1.25f, LineEnemy.transform.localPosition.y,
                LineEnemy.transform.localPosition.z);
        }

        // Leftover cards continue from the same slot and zigzag as the groups, so they follow on
        // after the divider.
        for (var i = 0; i < player.handBeforeLayoff.deadwoods.Count; i++)
        {
            // Leftover cards use the same slot-to-x and ordering rules as the group cards.
            var sortingOrder = 3 * slot;
            var card = Instantiate(
                CardArray[(player.handBeforeLayoff.deadwoods[i].suit - 1) * 13 +
                          player.handBeforeLayoff.deadwoods[i].rank - 1],
                new Vector3(0, upDown * 7, 0), Quaternion.identity);

            card.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            card.GetComponent<BoxCollider2D>().enabled = false;
            card.GetComponent<Cards>().IncreasesortingOrder((int)sortingOrder + 6000 + 3);
            card.GetComponent<Cards>().cardId = player.handBeforeLayoff.deadwoods[i].cardId;


            var dest = upDown * 2.65f + Mathf.Pow(-1, zigzag) * 0.15f;

            StartCoroutine(MoveRotateNoLock(card, new Vector3(-5.1f + slot * 1f / 2f, dest, 0), new Vector3(0, 0, 0), "EndCard", true, (float) orderInLayer * 2 / 60 - 1f / 30f));
            slot += 1;
            zigzag += 1;
            orderInLayer += 1;

            // Leftover objects are kept per side for DetailedScore and for the lay-off replay in
            // EndCoroutine.
            if (upDown == -1)
            {
                myDeadwoods.Add(card);
            }
            else
            {
                enemyDeadwoodsEnd.Add(card);
            }
        }
    }
}
