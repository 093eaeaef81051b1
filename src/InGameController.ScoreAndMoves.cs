/*
 * Scores and animates the player's hand through the shared UltimateController singleton.
 * CalculateScore tries three greedy ways to split myCards into same-suit runs and equal-rank
 * groups. Each try rewrites the shared sets and deadwoods lists, and the grouping that leaves the
 * fewest loose cards is kept. CalculateDeadwoodScore reads deadwoods into score, so it must follow
 * a grouping pass, and CheckKnock reads that score and gameState to show or hide the knock and gin
 * buttons. The coroutines step a card toward a local position and rotation, and all but
 * MoveRotateDelete follow the card's hand slot while it stays in myCards. The DontTouch tag acts
 * as a lock: three movers skip a card that already has it and set it while they run, but
 * MoveRotateNoLock ignores it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;
using System.Linq;

public partial class InGameController : MonoBehaviour
{
    // MAIN CONTROLLER TO UI-MAIN BUTTONS

    private void CheckKnock(int oldScore = -1)
    {
        // With the default -1 both buttons are set from scratch: knock for a score from 1 to 10
        // and gin for exactly 0, both only while gameState is 3, and each is hidden in every other
        // case. Any other oldScore switches to transition mode, where a change between bands plays
        // one come or go clip instead of redrawing both buttons.
        if (oldScore == -1)
        {
            if (MonoSingleton<UltimateController>.Instance.score > 0 && MonoSingleton<UltimateController>.Instance.score <= 10 && MonoSingleton<UltimateController>.Instance.gameState == 3)
            {
                knockButton.SetActive(true);
                MiddleButtonAnim.Play("KnockCome");
            }
            else
            {
                knockButton.SetActive(false);
            }
            // Gin and knock are tested separately, so a score of 0 hides knock and shows only gin,
            // and a score above 10 hides both.
            if (MonoSingleton<UltimateController>.Instance.score == 0 && MonoSingleton<UltimateController>.Instance.gameState == 3)
            {
                ginButton.SetActive(true);
                MiddleButtonAnim.Play("GinCome");
            }
            else
            {
                ginButton.SetActive(false);
            }
        }
        else
        {
            // In transition mode nothing happens outside gameState 3, so whatever buttons were
            // showing stay as they are.
            if (MonoSingleton<UltimateController>.Instance.gameState != 3)
                return;

            // The else-if chain is order-sensitive, and a pair of scores takes the first branch
            // that fits. Old 0 to new 5 fails the first four tests and reaches the fifth, which
            // swaps gin for knock. Old 5 to new 7 matches no branch and leaves knock as it is. Old
            // 0 to new 15 only hides gin, and old 15 to new 0 only shows gin.
            if(MonoSingleton<UltimateController>.Instance.score != oldScore)
            {
                if(MonoSingleton<UltimateController>.Instance.score == 0 && oldScore > 10)
                {
                    MiddleButtonAnim.Play("GinCome");
                    ginButton.SetActive(true);
                }
                else if (MonoSingleton<UltimateController>.Instance.score > 10 && oldScore == 0)
                {
                    MiddleButtonAnim.Play("GinGo");
                    ginButton.SetActive(false);
                }
                else if (MonoSingleton<UltimateController>.Instance.score <= 10 && oldScore > 10)
                {
                    MiddleButtonAnim.Play("KnockCome");
                    knockButton.SetActive(true);
                }
                else if (MonoSingleton<UltimateController>.Instance.score > 10 && oldScore <= 10)
                {
                    MiddleButtonAnim.Play("KnockGo");
                    knockButton.SetActive(false);
                }
                else if (MonoSingleton<UltimateController>.Instance.score <= 10 && oldScore == 0)
                {
                    MiddleButtonAnim.Play("KnockCome");
                    knockButton.SetActive(true);
                    ginButton.SetActive(false);
                }
                else if (MonoSingleton<UltimateController>.Instance.score == 0 && oldScore <= 10)
                {
                    MiddleButtonAnim.Play("GinCome");
                    knockButton.SetActive(false);
                    ginButton.SetActive(true);
                }
            }
            else if(MonoSingleton<UltimateController>.Instance.score == oldScore)
            {
                // An unchanged score re-shows the matching button only if it is not already
                // active, so repeated calls don't replay the come clip. An unchanged score above
                // 10 does nothing here.
                if(oldScore == 0)
                {
                    if (!ginButton.activeSelf)
                    {
                        ginButton.SetActive(true);
                        knockButton.SetActive(false);
                        MiddleButtonAnim.Play("GinCome");
                    }
                }
                else if(oldScore <= 10)
                {
                    // Zero was handled above, so this band is 1 to 10; gin is hidden too in case
                    // it was still up.
                    if (!knockButton.activeSelf)
                    {
                        knockButton.SetActive(true);
                        ginButton.SetActive(false);
                        MiddleButtonAnim.Play("KnockCome");
                    }
                }
            }
        }
    }

    // OTHER GAMEPLAY AND KNOCK LOGIC

    public void CalculateScore()
    {
        // Without the controller singleton there is no hand to group, so no strategy runs and sets
        // and deadwoods are left untouched.
        if(MonoSingleton<UltimateController>.Instance == null)
            return;

        // Each strategy overwrites sets and deadwoods and returns how many cards were left over.
        // The comparison below is by count of deadwood cards, not by their point values, so a hand
        // with fewer but higher leftover cards can win.
        int reverseScore = CalculateScoreSeqReverse();
        int repScore = CalculateScoreRep();
        int seqScore = CalculateScoreSeq();

        // The reverse-run strategy must be strictly better than both others to win. On a tie,
        // rank-first beats sequence-first, e.g. reverseScore=3, repScore=3, seqScore=4 picks
        // rank-first. With no winner, the sequence-first grouping from the last call stays.
        if (reverseScore < seqScore && reverseScore < repScore)
        {
            // Re-running the winner is what writes its grouping back into sets and deadwoods; its
            // return value is ignored this time.
            CalculateScoreSeqReverse();
        }
        else if (repScore <= seqScore)
        {
            CalculateScoreRep();
        }
    }

    /// <summary>
    /// Finds same-suit ascending runs first, then equal-rank groups whose end cards are not already
    /// in a run. Only cards that sit next to each other in myCards order are compared, so a run or
    /// group split apart in the hand is not found.
    /// </summary>
    private int CalculateScoreSeq()
    {
        // A separate working list lets deadwood removal below shrink it without touching myCards.
        // sets is replaced rather than cleared, so an earlier reference to the old list keeps the
        // previous grouping.
        List<GameObject> organisedCardsCopy = new List<GameObject>();
        MonoSingleton<UltimateController>.Instance.sets = new List<List<GameObject>>();

        // Every object in myCards must carry a Cards component, because value2, suit and value are
        // read from it below without any check.
        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.myCards.Count; i++)
        {
            organisedCardsCopy.Add(MonoSingleton<UltimateController>.Instance.myCards[i]);
        }

        int maxRange = organisedCardsCopy.Count;

        // seq
        for (int i = 0; i < maxRange; i++)
        {
            // tempIterator walks forward while each next card has value2 one higher and the same
            // suit, and it stops on the run's last card. For value2 4, 5, 6 of one suit at indices
            // 2 to 4, followed by an unrelated card, it stops at 4, and 4 - 2 = 2 marks a
            // three-card run.
            int tempIterator = i;
            // Stopping at maxRange - 1 keeps the lookahead at tempIterator + 1 inside the list.
            while (tempIterator < maxRange - 1)
            {
                if (organisedCardsCopy[tempIterator].GetComponent<Cards>().value2 + 1 == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().value2
                    && organisedCardsCopy[tempIterator].GetComponent<Cards>().suit == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().suit)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            if (tempIterator - i >= 2)
            {
                List<GameObject> newSet = new List<GameObject>();
                // The run is stored from its last index back to its first, so cards read as 4, 5,
                // 6 land in the set as 6, 5, 4.
                for (int j = tempIterator; j >= i; j--)
                {
                    newSet.Add(organisedCardsCopy[j]);
                }
                MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                // After the loop's i++, the scan resumes on the run's last card. No new run can
                // start there, because the walk stopped exactly where the next card fails to
                // continue it.
                i = tempIterator - 1;
                continue;
            }
        }

        maxRange = organisedCardsCopy.Count;

        // rep
        for (int i = 0; i < maxRange; i++)
        {
            // Here tempIterator is an exclusive end: it moves past every adjacent card whose
            // value2 equals the first card's, whatever the suit. Cards 7, 7, 7 at indices 0 to 2
            // followed by a 9 give 3 - 0 = 3, which is enough for a group.
            int tempIterator = i;
            while (tempIterator < maxRange)
            {
                if (organisedCardsCopy[i].GetComponent<Cards>().value2 == organisedCardsCopy[tempIterator].GetComponent<Cards>().value2)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            if (tempIterator - i >= 3)
            {
                // Only the group's first and last cards are checked against the runs already
                // found. If either is taken, the group is dropped and i is not advanced, so the
                // next pass starts from the following card inside it.
                bool isFree = true;
                for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets.Count; j++)
                {
                    if (MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[i]) || MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[tempIterator - 1]))
                    {
                        isFree = false;
                        continue;
                    }
                }
                if (isFree)
                {
                    List<GameObject> newSet = new List<GameObject>();
                    for (int j = tempIterator - 1; j >= i; j--)
                    {
                        newSet.Add(organisedCardsCopy[j]);
                    }
                    MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                    // i lands on the group's last card, so the loop's i++ moves on to the first
                    // card with a different value2.
                    i = tempIterator - 1;
                    continue;
                }
            }
        }

        // remove main claz from list
        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.sets.Count; i++)
        {
            // Every card placed in any set is removed from the copy, and whatever remains is
            // deadwood.
            for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets[i].Count; j++)
            {
                organisedCardsCopy.Remove(MonoSingleton<UltimateController>.Instance.sets[i][j]);
            }
        }

        // deadwoods gets a fresh list on each pass, so the most recent strategy decides what
        // CalculateDeadwoodScore later sums.
        MonoSingleton<UltimateController>.Instance.deadwoods = new List<GameObject>();
        MonoSingleton<UltimateController>.Instance.deadwoods.AddRange(organisedCardsCopy);

        // CalculateScore compares this count of leftover cards, not their values.
        return organisedCardsCopy.Count;
    }

    /// <summary>
    /// Uses the same two passes as CalculateScoreSeq, but a run is a same-suit sequence whose
    /// value2 drops by one from each card to the next. This catches runs held in descending order;
    /// the equal-rank pass is unchanged.
    /// </summary>
    private int CalculateScoreSeqReverse()
    {
        List<GameObject> organisedCardsCopy = new List<GameObject>();
        MonoSingleton<UltimateController>.Instance.sets = new List<List<GameObject>>();

        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.myCards.Count; i++)
        {
            organisedCardsCopy.Add(MonoSingleton<UltimateController>.Instance.myCards[i]);
        }

        int maxRange = organisedCardsCopy.Count;

        // seq
        for (int i = 0; i < maxRange; i++)
        {
            int tempIterator = i;
            while (tempIterator < maxRange - 1)
            {
                // The next card must be one lower, so value2 9, 8, 7 of one suit at indices 0 to 2
                // forms a run that the ascending test would miss.
                if (organisedCardsCopy[tempIterator].GetComponent<Cards>().value2 - 1 == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().value2
                    && organisedCardsCopy[tempIterator].GetComponent<Cards>().suit == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().suit)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            if (tempIterator - i >= 2)
            {
                List<GameObject> newSet = new List<GameObject>();
                // Kept from last index to first, so the descending run 9, 8, 7 is stored as 7, 8,
                // 9.
                for (int j = tempIterator; j >= i; j--)
                {
                    newSet.Add(organisedCardsCopy[j]);
                }
                MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                i = tempIterator - 1;
                continue;
            }
        }

        maxRange = organisedCardsCopy.Count;

        // rep
        for (int i = 0; i < maxRange; i++)
        {
            int tempIterator = i;
            while (tempIterator < maxRange)
            {
                if (organisedCardsCopy[i].GetComponent<Cards>().value2 == organisedCardsCopy[tempIterator].GetComponent<Cards>().value2)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            // Groups are found and filtered exactly as in CalculateScoreSeq, against the
            // descending runs claimed above.
            if (tempIterator - i >= 3)
            {
                bool isFree = true;
                for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets.Count; j++)
                {
                    if (MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[i]) || MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[tempIterator - 1]))
                    {
                        isFree = false;
                        continue;
                    }
                }
                if (isFree)
                {
                    List<GameObject> newSet = new List<GameObject>();
                    for (int j = tempIterator - 1; j >= i; j--)
                    {
                        newSet.Add(organisedCardsCopy[j]);
                    }
                    MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                    i = tempIterator - 1;
                    continue;
                }
            }
        }

        // remove main claz from list
        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.sets.Count; i++)
        {
            for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets[i].Count; j++)
            {
                organisedCardsCopy.Remove(MonoSingleton<UltimateController>.Instance.sets[i][j]);
            }
        }

        // These deadwoods survive only if CalculateScore picks this strategy and re-runs it.
        MonoSingleton<UltimateController>.Instance.deadwoods = new List<GameObject>();
        MonoSingleton<UltimateController>.Instance.deadwoods.AddRange(organisedCardsCopy);

        return organisedCardsCopy.Count;
    }

    /// <summary>
    /// Claims equal-value2 groups of three or more adjacent cards before looking for ascending
    /// same-suit runs, so a card that fits both goes to the group. Runs are then dropped if either
    /// end card is already grouped.
    /// </summary>
    private int CalculateScoreRep()
    {

        List<GameObject> organisedCardsCopy = new List<GameObject>();
        // sets is replaced before grouping, so results left by the strategy that ran before never
        // mix into this one.
        MonoSingleton<UltimateController>.Instance.sets = new List<List<GameObject>>();

        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.myCards.Count; i++)
        {
            organisedCardsCopy.Add(MonoSingleton<UltimateController>.Instance.myCards[i]);
        }

        int maxRange = organisedCardsCopy.Count;

        // rep
        for (int i = 0; i < maxRange; i++)
        {
            int tempIterator = i;
            while (tempIterator < maxRange)
            {
                if (organisedCardsCopy[i].GetComponent<Cards>().value2 == organisedCardsCopy[tempIterator].GetComponent<Cards>().value2)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            // A group needs at least three equal cards, because tempIterator ends one past the
            // last match.
            if (tempIterator - i >= 3)
            {
                bool isFree = true;
                for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets.Count; j++)
                {
                    if (MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[i]) || MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[tempIterator - 1]))
                    {
                        isFree = false;
                        continue;
                    }
                }
                if (isFree)
                {
                    List<GameObject> newSet = new List<GameObject>();
                    for (int j = tempIterator - 1; j >= i; j--)
                    {
                        newSet.Add(organisedCardsCopy[j]);
                    }
                    MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                    i = tempIterator - 1;
                    continue;
                }
            }
        }

        maxRange = organisedCardsCopy.Count;

        // seq
        for (int i = 0; i < maxRange; i++)
        {
            int tempIterator = i;
            while (tempIterator < maxRange - 1)
            {
                if (organisedCardsCopy[tempIterator].GetComponent<Cards>().value2 + 1 == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().value2
                    && organisedCardsCopy[tempIterator].GetComponent<Cards>().suit == organisedCardsCopy[tempIterator + 1].GetComponent<Cards>().suit)
                {
                    tempIterator++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            // Unlike the run pass in the other two strategies, a run here must pass the same free
            // check as groups. tempIterator is inclusive in this loop, so the test uses
            // organisedCardsCopy[tempIterator] as the last card.
            if (tempIterator - i >= 2)
            {
                bool isFree = true;
                for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets.Count; j++)
                {
                    if (MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[i]) || MonoSingleton<UltimateController>.Instance.sets[j].Contains(organisedCardsCopy[tempIterator]))
                    {
                        isFree = false;
                        continue;
                    }
                }
                // If either end card is already grouped, the run is dropped and i is not moved.
                // The scan then restarts one card later, so with a run at indices 0 to 3 where
                // only index 0 was grouped, indices 1 to 3 can still be claimed.
                if (isFree)
                {
                    List<GameObject> newSet = new List<GameObject>();
                    for (int j = tempIterator; j >= i; j--)
                    {
                        newSet.Add(organisedCardsCopy[j]);
                    }
                    MonoSingleton<UltimateController>.Instance.sets.Add(newSet);
                    i = tempIterator - 1;
                    continue;
                }
            }
        }

        // remove main claz from list
        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.sets.Count; i++)
        {
            for (int j = 0; j < MonoSingleton<UltimateController>.Instance.sets[i].Count; j++)
            {
                organisedCardsCopy.Remove(MonoSingleton<UltimateController>.Instance.sets[i][j]);
            }
        }

        MonoSingleton<UltimateController>.Instance.deadwoods = new List<GameObject>();
        MonoSingleton<UltimateController>.Instance.deadwoods.AddRange(organisedCardsCopy);

        return organisedCardsCopy.Count;
    }

    /// <summary>
    /// Sets the shared score to the sum of the deadwood cards' value fields minus the single
    /// highest one. Values 10, 5 and 3 give 18 - 10 = 8, and an empty deadwoods list gives 0.
    /// </summary>
    private void CalculateDeadwoodScore()
    {
        int score = 0;

        int highestCardScore = 0;

        for (int i = 0; i < MonoSingleton<UltimateController>.Instance.deadwoods.Count; i++)
        {
            // Only one card is excluded even when several share the top value: 10, 10, 2 gives 22
            // - 10 = 12.
            if (MonoSingleton<UltimateController>.Instance.deadwoods[i].GetComponent<Cards>().value >= highestCardScore)
            {
                highestCardScore = MonoSingleton<UltimateController>.Instance.deadwoods[i].GetComponent<Cards>().value;
            }
            score += MonoSingleton<UltimateController>.Instance.deadwoods[i].GetComponent<Cards>().value;
        }

        MonoSingleton<UltimateController>.Instance.score = (score - highestCardScore);

    }

    /// <summary>
    /// Moves and turns a card in fixed steps of a twentieth of the offset measured at the start or
    /// at the last retarget. It does not check or set DontTouch, so it also runs on a card that is
    /// locked or already moving.
    /// </summary>
    IEnumerator MoveRotateNoLock(GameObject go, Vector3 pos, Vector3 angle, string newTag, bool delayFlag = false, float delay = .1f)
    {

        if (delayFlag)
        {
            yield return new WaitForSeconds(delay);
        }

        float zDif = 0,xDifPos =0, yDifPos =0;

        // A null card skips all setup, and the loop and tag step below are skipped too. The
        // collider is disabled for the move, and this coroutine leaves it disabled.
        if (go != null)
        {
            if (go != null && go.GetComponent<BoxCollider2D>() != null)
            {
                go.GetComponent<BoxCollider2D>().enabled = false;
            }
            // zDif is the current local z angle minus the target, shifted by -360 when the current
            // angle is above 180. From 350 toward 10: 340 - 360 = -20, so each step adds one
            // degree and the card turns 351, 352 and on up to 370, the same as 10.
            zDif = go.transform.localEulerAngles.z - angle.z;

            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }

            // The offsets are fixed here, so every step moves the same distance and the card
            // arrives in about 20 steps rather than easing in.
            xDifPos = go.transform.localPosition.x - pos.x;
            yDifPos = go.transform.localPosition.y - pos.y;
        }



        // A destroyed GameObject compares equal to null in Unity, which ends the loop quietly.
        while (go != null)
        {

            // Arrival is judged by position alone, within 0.051 on x and y. Rotation is then
            // snapped to the exact target, whatever angle is left.
            if(go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f && 
                go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
            {
                go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                break;
            }

            // While the card is in myCards, its target is re-read on every step from its current
            // index. cardPositions and cardRotations are used for a 10-card hand, and the 11
            // arrays for any other count.
            if (MonoSingleton<UltimateController>.Instance.myCards.Contains(go))
            {
                Vector3 pos2,angle2;

                if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
                {
                    pos2 = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    angle2 = cardRotations[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                }
                else
                {
                    pos2 = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    angle2 = cardRotations11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                }

                // On a new target the offsets are measured again from where the card is now, so
                // the remaining distance is again covered in about 20 steps.
                if (angle2 != angle)
                {
                    angle = angle2;
                    zDif = go.transform.localEulerAngles.z - angle.z;
                    if (go.transform.localEulerAngles.z > 180)
                    {
                        zDif -= 360;
                    }

                    angle = angle2;
                }
                if (pos2 != pos)
                {
                    pos = pos2;
                    xDifPos = go.transform.localPosition.x - pos.x;
                    yDifPos = go.transform.localPosition.y - pos.y;

                    pos = pos2;
                }
            }

            // 0.0006 seconds is shorter than a frame, so each step in practice waits one frame and
            // the speed follows the frame rate.
            yield return new WaitForSeconds(.0006f);

            if (go != null)
            {
                // Only z is stepped; x is taken from this controller's own transform and y from
                // the card.
                go.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif/20);
                go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos/20, go.transform.localPosition.y - yDifPos/20, go.transform.localPosition.z);
            }


        }

        if (go != null)
            go.tag = newTag;

    }

    /// <summary>
    /// Locked version of the stepping move. A card already tagged DontTouch is ignored; otherwise
    /// it stays tagged DontTouch for the whole move, including the optional delay, so a second
    /// locked mover started on it does nothing. Steps are a tenth of the offset, and the end sets
    /// the new tag and the final collider state.
    /// </summary>
    IEnumerator MoveRotate(GameObject go, Vector3 pos, Vector3 angle, string newTag, bool drawFlag = false , bool delayFlag =false, float delay = .1f, bool makeWaitForAnimfalse = false)
    {

        bool disabledCollider = false;

        if (go.tag != "DontTouch")
        {

            go.tag = "DontTouch";

            if (delayFlag)
            {
                yield return new WaitForSeconds(delay);
            }

            // disabledCollider records whether this coroutine turned the collider off, so only a
            // collider it disabled is switched back on at the end.
            if (go.GetComponent<BoxCollider2D>() != null && go.GetComponent<BoxCollider2D>().enabled)
            {
                go.GetComponent<BoxCollider2D>().enabled = false;
                disabledCollider = true;
            }

            float zDif = go.transform.localEulerAngles.z - angle.z;

            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }

            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y - pos.y;

            while (go != null)
            {
                if (go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
                go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
                {
                    go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                    break;
                }

                // If the card reaches y <= -5.5 or x outside -13 to 13 in local space, it jumps
                // straight to its slot and takes the new tag. This skips the rotation snap, but
                // the steps after the loop still run.
                if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10 && MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = newTag;

                        break;
                    }

                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = newTag;

                        break;
                    }

                }

                if (MonoSingleton<UltimateController>.Instance.myCards.Contains(go))
                {
                    Vector3 pos2,angle2;

                    if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
                    {
                        pos2 = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        angle2 = cardRotations[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }
                    else
                    {
                        pos2 = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        angle2 = cardRotations11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }

                    if (angle2 != angle)
                    {
                        angle = angle2;
                        zDif = go.transform.localEulerAngles.z - angle.z;
                        if (go.transform.localEulerAngles.z > 180)
                        {
                            zDif -= 360;
                        }
                        angle = angle2;
                    }
                    if (pos2 != pos)
                    {
                        pos = pos2;
                        xDifPos = go.transform.localPosition.x - pos.x;
                        yDifPos = go.transform.localPosition.y - pos.y;
                        pos = pos2;
                    }

                }
                // Each step waits about one frame and moves a tenth of the offset, so a move
                // without retargets lands in about 10 steps.
                yield return new WaitForSeconds(.0006f);

                if (go != null)
                {
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                    go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);
                }

            }

            // Tag first, then the collider. A collider this coroutine disabled is restored,
            // drawFlag forces it on, and a notTouchable card has it turned off last, which
            // overrides both. notTouchable is then cleared, so it applies to one move only.
            if (go != null)
                go.tag = newTag;
            if (go != null && go.GetComponent<BoxCollider2D>() != null && disabledCollider)
            {
                go.GetComponent<BoxCollider2D>().enabled = true;
            }
            if (drawFlag && go != null)
            {
                go.GetComponent<BoxCollider2D>().enabled = true;
            }

            if (go != null && go.GetComponent<Cards>() != null && go.GetComponent<Cards>().notTouchable)
            {
                go.GetComponent<BoxCollider2D>().enabled = false;
                go.GetComponent<Cards>().notTouchable = false;
            }
            // waitForAnim is released only when this coroutine got past the lock check and
            // finished the move.
            if (makeWaitForAnimfalse)
            {
                MonoSingleton<UltimateController>.Instance.waitForAnim = false;
            }
        }
    }

    /// <summary>
    /// Runs like MoveRotate without a delay, then lifts the card's sorting order from the shared
    /// cardSortingOrder counter. Nothing here checks for null, so the card must not be destroyed
    /// while it moves.
    /// </summary>
    IEnumerator MoveRotateEnemyDiscard(GameObject go, Vector3 pos, Vector3 angle, string newTag, bool drawFlag = false)
    {

        bool disabledCollider = false;

        if (go.tag != "DontTouch")
        {

            go.tag = "DontTouch";

            if (go.GetComponent<BoxCollider2D>() != null && go.GetComponent<BoxCollider2D>().enabled)
            {
                go.GetComponent<BoxCollider2D>().enabled = false;
                disabledCollider = true;
            }

            float zDif = go.transform.localEulerAngles.z - angle.z;

            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }

            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y - pos.y;

            // The loop ends only on arrival or on the bounds jump below.
            while (true)
            {
                if (go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
                go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
                {
                    go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                    break;
                }

                if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10 && MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = newTag;

                        break;
                    }

                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = newTag;

                        break;
                    }

                }

                if (MonoSingleton<UltimateController>.Instance.myCards.Contains(go))
                {
                    Vector3 pos2,angle2;

                    if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
                    {
                        pos2 = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        angle2 = cardRotations[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }
                    else
                    {
                        pos2 = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        angle2 = cardRotations11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }

                    if (angle2 != angle)
                    {
                        angle = angle2;
                        zDif = go.transform.localEulerAngles.z - angle.z;
                        if (go.transform.localEulerAngles.z > 180)
                        {
                            zDif -= 360;
                        }
                        angle = angle2;
                    }
                    if (pos2 != pos)
                    {
                        pos = pos2;
                        xDifPos = go.transform.localPosition.x - pos.x;
                        yDifPos = go.transform.localPosition.y - pos.y;
                        pos = pos2;
                    }
                }

                yield return new WaitForSeconds(.0006f);

                go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);

            }
            go.tag = newTag;
            if (go.GetComponent<BoxCollider2D>() != null && disabledCollider)
            {
                go.GetComponent<BoxCollider2D>().enabled = true;
            }
            if (drawFlag)
            {
                go.GetComponent<BoxCollider2D>().enabled = true;
            }

            if (go.GetComponent<Cards>() != null && go.GetComponent<Cards>().notTouchable)
            {
                go.GetComponent<BoxCollider2D>().enabled = false;
                go.GetComponent<Cards>().notTouchable = false;
            }

            // Each finished move passes the current counter and then advances it by 3: with a
            // counter of 10, this card gets 10 and the next discard 13. A card rejected by the
            // lock check leaves the counter as it is.
            go.GetComponent<Cards>().IncreasesortingOrder(MonoSingleton<UltimateController>.Instance.cardSortingOrder);
            MonoSingleton<UltimateController>.Instance.cardSortingOrder += 3;
        }
    }

    /// <summary>
    /// Moves a card to a target while a shrink runs alongside, tags it OnPile and calls
    /// GoCardPlaces. It then calls MakeEnemyDraw when noServerGame is set and NoMoreWaitServer when
    /// network is true.
    /// </summary>
    IEnumerator MoveRotateDelete(int index, GameObject go, Vector3 pos, Vector3 angle,bool network = false)
    {

        if (go.tag != "DontTouch")
        {

            // The shrink is started as its own coroutine, so it runs at the same time as the
            // stepping loop, with each interpolated value written to both x and y scale.
            StartCoroutine(Animating.Interpolate(go.transform.localScale.x, 0.5f, 0.3f, val =>
            {
                go.transform.localScale = new Vector3(val, val, 1);
                return AnimationState.Play;
            }, EaseType.EaseOutCubic));

            go.tag = "DontTouch";

            // Passes a fixed 1003 to IncreasesortingOrder, not the running counter that
            // MoveRotateEnemyDiscard uses.
            go.GetComponent<Cards>().IncreasesortingOrder(1003);
            float zDif = go.transform.localEulerAngles.z - angle.z;

            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }

            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y- pos.y;

            while (true)
            {
                if (go.transform.localPosition.x <= pos.x + 0.051f && go.transform.localPosition.x >= pos.x - 0.051f &&
                go.transform.localPosition.y <= pos.y + 0.051f && go.transform.localPosition.y >= pos.y - 0.051f)
                {
                    go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                    break;
                }

                // Unlike the other movers, this one never retargets to a hand slot. The hand
                // arrays are used only for the bounds jump, which ends with the OnPile tag.
                if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10 && MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = "OnPile";

                        break;
                    }

                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13f)
                    {
                        go.transform.localPosition = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        go.tag = "OnPile";

                        break;
                    }

                }
               
                yield return new WaitForSeconds(.0006f);

                go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);

            }
            // GoCardPlaces runs only after the card has landed or jumped, never while it is still
            // moving.
            go.tag = "OnPile";
            GoCardPlaces();
        }
        // These follow-up calls sit outside the lock check, so they run even when the card was
        // already tagged DontTouch and nothing moved.
        if (MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            MakeEnemyDraw(false, false);
        }

        if (network)
        {
            NoMoreWaitServer(true);
        }
    }
}
