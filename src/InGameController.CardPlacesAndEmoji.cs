/*
 * Moves the local player's hand cards into their fan slots, animates single cards toward end
 * positions, and drives the emoji, text-emoji and knock buttons. The GoCardPlaces variants walk
 * UltimateController.Instance.myCards. They use cardPositions and cardRotations for a 10-card hand
 * and the 11-slot tables for an 11-card hand, record each card's basePos and baseRotation, and
 * start a per-card coroutine. Those coroutines tag a card "DontTouch" while it moves and shift it
 * by a tenth of its starting offset per tick. They put the old tag back when the card arrives or
 * leaves the screen bounds. Emoji and text picks update the local display, send a reliable
 * GameSparks RT message to playerProfileClass.peerId unless noServerGame is set, fade out after
 * three seconds and log a Google Analytics event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.RT;
using DG.Tweening;

public partial class InGameController : MonoBehaviour
{
    #region Card place sort types

    /// <summary>
    /// Moves one card to pos and turns it to angle by removing one tenth of the starting offset per
    /// step. A card already tagged "DontTouch" is left alone, so a second call while a move is
    /// running does nothing and two coroutines never drive one card. With waitFlag false, the
    /// card's BoxCollider2D is off during the move and switched back on afterwards.
    /// </summary>
    IEnumerator MoveRotateFast(GameObject go, Vector3 pos, Vector3 angle, bool waitFlag = false)
    {
        string tmpTag = go.tag;
        if(go.tag != "DontTouch")
        {
            go.tag = "DontTouch";
            if(!waitFlag)
                go.GetComponent<BoxCollider2D>().enabled = false;
            // Signed turn still to make. Taking 360 off when the current angle is above 180 maps
            // it into the -180..180 range first. For example, current 350 and target 10 give 340 -
            // 360 = -20, so each step subtracts -2 and the card turns 20 degrees the short way
            // instead of 340 back.
            float zDif = go.transform.localEulerAngles.z - angle.z;
            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }
            // The whole offset is stored once and a tenth of it is removed each step, so the
            // motion is linear rather than easing. With an x offset of 2.0, each step moves 0.2
            // and the card is in range after ten steps.
            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y - pos.y;

            while (true)
            {
                // Arrival means being within 0.051 of pos on both x and y. Only the rotation is
                // snapped to the exact target; the position keeps what the last step left, at most
                // 0.051 off. A small offset such as 0.4 (steps of 0.04) ends after nine steps,
                // when 0.04 is left.
                if (go.transform.localPosition.x <= pos.x + 0.051f)
                {
                    if (go.transform.localPosition.x >= pos.x - 0.051f)
                    {
                        if (go.transform.localPosition.y <= pos.y + 0.051f)
                        {
                            if (go.transform.localPosition.y >= pos.y - 0.051f)
                            {
                                go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                                break;
                            }
                        }
                    }
                }
                // If the card has drifted below y -5.5 or beyond x ±13, it is put straight onto
                // its hand slot and the move ends. A 10-card hand uses cardPositions and any other
                // count uses cardPositions11, both indexed by the card's place in myCards.
                if (UltimateController.Instance.myCards.Count == 10 && UltimateController.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions11[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                // While the card is in the hand, its slot is re-read every step, so a resort or a
                // hand growing from 10 to 11 mid-move redirects the card. When the slot differs
                // from the current target, the offsets are recomputed from where the card is now.
                // It then reaches the new slot in about ten more steps instead of going on with
                // the old offsets.
                if (UltimateController.Instance.myCards.Contains(go))
                {
                    Vector3 p, r;
                    if (UltimateController.Instance.myCards.Count == 10 && UltimateController.Instance.myCards.IndexOf(go) != 10)
                    {
                        p = cardPositions[UltimateController.Instance.myCards.IndexOf(go)];
                        r = cardRotations[UltimateController.Instance.myCards.IndexOf(go)];
                    }
                    else
                    {
                        p = cardPositions11[UltimateController.Instance.myCards.IndexOf(go)];
                        r = cardRotations11[UltimateController.Instance.myCards.IndexOf(go)];
                    }
                    if (r != angle)
                    {
                        angle = r;
                        zDif = go.transform.localEulerAngles.z - r.z;
                        if (go.transform.localEulerAngles.z > 180)
                        {
                            zDif -= 360;
                        }
                        angle = r;
                    }
                    if (p != pos)
                    {
                        pos = p;
                        xDifPos = go.transform.localPosition.x - p.x;
                        yDifPos = go.transform.localPosition.y - p.y;
                        pos = p;
                    }
                }
                // A wait this short resumes on the next frame, so the move advances about once per
                // frame and its length in seconds follows the frame rate.
                yield return new WaitForSeconds(0.000000002f);
                // The card can be destroyed while the coroutine waits; this check ends the loop
                // rather than touching a destroyed object.
                if (go != null)
                {
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                    go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);
                }
                else
                    break;
            }
            // Runs after every exit path but a destroyed card's, so the tag and collider go back
            // to their state from before the move.
            if (go == null)
                yield break;
            go.tag = tmpTag;
            if (!waitFlag)
                go.GetComponent<BoxCollider2D>().enabled = true;
        }


    }

    /// <summary>
    /// Same stepped move as MoveRotateFast, but scale is also blended toward scale and the tick is
    /// 0.0006 s, in practice about one per frame. The collider is not touched, the target slot is
    /// not re-read if the hand changes, and the card makes one extra full turn on the way.
    /// </summary>
    IEnumerator MoveRotateEnd(GameObject go, Vector3 pos, Vector3 angle, Vector3 scale)
    {
        string tmpTag = go.tag;
        if (go.tag != "DontTouch")
        {
            go.tag = "DontTouch";
            float zDif = go.transform.localEulerAngles.z - angle.z;
            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }
            // The added 360 makes the card spin a whole turn plus the remaining difference. From 0
            // to a target of 10, zDif is -10 + 360 = 350, each step turns -35 degrees, and ten
            // steps reach -350, the same angle as 10. The final snap then sets the exact value.
            zDif += 360;
            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y - pos.y;

            // Scale offsets are per axis and are also removed in tenths, but arrival is judged on
            // position alone. If the card starts within 0.051 of pos, the loop ends before any
            // step and the scale never changes; otherwise it stops wherever the last step left it.
            float xDifScale = go.transform.localScale.x - scale.x;
            float yDifScale = go.transform.localScale.y - scale.y;
            float zDifScale = go.transform.localScale.z - scale.z;

            while (true)
            {
                if (go.transform.localPosition.x <= pos.x + 0.051f)
                {
                    if (go.transform.localPosition.x >= pos.x - 0.051f)
                    {
                        if (go.transform.localPosition.y <= pos.y + 0.051f)
                        {
                            if (go.transform.localPosition.y >= pos.y - 0.051f)
                            {
                                go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                                break;
                            }
                        }
                    }
                }
                // The off-screen guard is the same as in the fast move. Scale and rotation keep
                // their partial values when it fires.
                if (UltimateController.Instance.myCards.Count == 10 && UltimateController.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions11[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                yield return new WaitForSeconds(0.0006f);
                if (go != null)
                {
                    go.transform.localScale = new Vector3(go.transform.localScale.x - xDifScale / 10, go.transform.localScale.y - yDifScale / 10, go.transform.localScale.z - zDifScale / 10);
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                    go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);
                }
                else
                    break;
            }
            // Restores the tag unless the card was destroyed. The collider was never disabled, so
            // there is nothing else to undo.
            if (go != null)
                go.tag = tmpTag;
        }
    }

    #region ScaleAndMoveCards
    /// <summary>
    /// Moves, turns the short way and rescales one card like MoveRotateEnd without the extra spin.
    /// After 0.6 s it hands the card to MoveRotateEnd, which sends it to local position (5, 1, 0)
    /// with z rotation 10 and unit scale. The two stages run one after the other on the same card.
    /// </summary>
    IEnumerator MoveScaleEnd(GameObject go, Vector3 pos, Vector3 angle, Vector3 scale)
    {
        string tmpTag = go.tag;
        if (go.tag != "DontTouch")
        {
            go.tag = "DontTouch";
            float zDif = go.transform.localEulerAngles.z - angle.z;
            if (go.transform.localEulerAngles.z > 180)
            {
                zDif -= 360;
            }
            float xDifPos = go.transform.localPosition.x - pos.x;
            float yDifPos = go.transform.localPosition.y - pos.y;

            float xDifScale = go.transform.localScale.x - scale.x;
            float yDifScale = go.transform.localScale.y - scale.y;
            float zDifScale = go.transform.localScale.z - scale.z;

            while (true)
            {
                if (go.transform.localPosition.x <= pos.x + 0.051f)
                {
                    if (go.transform.localPosition.x >= pos.x - 0.051f)
                    {
                        if (go.transform.localPosition.y <= pos.y + 0.051f)
                        {
                            if (go.transform.localPosition.y >= pos.y - 0.051f)
                            {
                                go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                                break;
                            }
                        }
                    }
                }
                if (UltimateController.Instance.myCards.Count == 10 && UltimateController.Instance.myCards.IndexOf(go) != 10)
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                else
                {
                    if (go.transform.localPosition.y <= -5.5f || go.transform.localPosition.x <= -13f || go.transform.localPosition.x >= 13)
                    {
                        go.transform.localPosition = cardPositions11[UltimateController.Instance.myCards.IndexOf(go)];
                        go.tag = tmpTag;
                        break;
                    }
                }
                yield return new WaitForSeconds(0.0006f);
                if (go != null)
                {
                    go.transform.localScale = new Vector3(go.transform.localScale.x - xDifScale / 10, go.transform.localScale.y - yDifScale / 10, go.transform.localScale.z - zDifScale / 10);
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, go.transform.eulerAngles.z - zDif / 10);
                    go.transform.localPosition = new Vector3(go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);
                }
                else
                    break;
            }
            // The tag is restored before the pause, so the follow-up MoveRotateEnd does not see
            // "DontTouch" and skip. A destroyed card is not moved on.
            if (go == null)
                yield break;
            go.tag = tmpTag;
            // The pause uses scaled time, so it stretches or stops with Time.timeScale, unlike
            // ActivateSort's realtime wait. A card destroyed during the pause skips the second
            // stage.
            yield return new WaitForSeconds(0.6f);
            if (go != null)
                StartCoroutine(MoveRotateEnd(go, new Vector3(5, 1, 0), new Vector3(0, 0, 10), new Vector3(1, 1, 1)));
        }
    }

    #endregion
    /// <summary>
    /// Lays out a 10- or 11-card hand; for any other count the loop changes nothing. Every card
    /// gets its depth, sorting order and base slot. Only cards that are not touched and are tagged
    /// "OnHand" are sent moving, with waitFlag passed through to decide whether their colliders
    /// stay on.
    /// </summary>
    void GoCardPlacesFast(bool waitFlag = false)
    {
        for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
        {
            if (UltimateController.Instance.myCards.Count == 10)
            {
                if (!UltimateController.Instance.myCards[a].GetComponent<Cards>()._isTouched)
                {
                    if (UltimateController.Instance.myCards[a].tag == "OnHand")
                        StartCoroutine(MoveRotateFast(UltimateController.Instance.myCards[a], cardPositions[a], cardRotations[a], waitFlag));
                }
                // A z depth of -(a + 1) * 0.1 puts later cards nearer the camera: slot 0 sits at
                // -0.1 and slot 9 at -1.0. The sorting order 3a + 3 gives 3, 6 … 30 for ten cards
                // and 33 for an eleventh, leaving gaps of three between neighbours.
                UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                    UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder(3 * a + 3);
                // basePos and baseRotation are written even for touched or moving cards, so they
                // match the current hand order whatever the card is doing.
                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations[a];
            }
            else if (UltimateController.Instance.myCards.Count == 11)
            {
                if (!UltimateController.Instance.myCards[a].GetComponent<Cards>()._isTouched)
                {
                    if (UltimateController.Instance.myCards[a].tag == "OnHand")
                        StartCoroutine(MoveRotateFast(UltimateController.Instance.myCards[a], cardPositions11[a], cardRotations11[a], waitFlag));
                }

                UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                    UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder((3 * a + 3));
                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions11[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations11[a];
            }
        }

    }

    /// <summary>
    /// Uses the 10-slot tables for a 10-card hand and the 11-slot tables for any other count. It
    /// records each card's base slot first. Then, for a card that is neither touched nor tagged
    /// "Moving", it sets the depth, starts MoveRotate to the slot with the tag "OnHand" and raises
    /// the sorting order.
    /// </summary>
    void GoCardPlaces()
    {
        for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
        {
            if (UltimateController.Instance.myCards.Count == 10)
            {
                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations[a];
                if (!UltimateController.Instance.myCards[a].GetComponent<Cards>()._isTouched)
                {
                    if (UltimateController.Instance.myCards[a].tag != "Moving")
                    {
                        UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                            UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                        // Only the last card of a 10-card hand (index 9) gets the extra true
                        // argument to MoveRotate; every other card uses the default.
                        if(a == 9)
                            StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions[a], cardRotations[a], "OnHand", false, false, 0.1f, true));
                        else
                            StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions[a], cardRotations[a], "OnHand", false, false, 0.1f));
                        UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder(3 * a + 3);
                    }
                }
            }
            else
            {

                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions11[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations11[a];

                if (!UltimateController.Instance.myCards[a].GetComponent<Cards>()._isTouched)
                {
                    if (UltimateController.Instance.myCards[a].tag != "Moving")
                    {
                        UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                            UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                        // Here it is index 10, the last card of an 11-card hand, that gets the
                        // extra true argument.
                        if (a == 10)
                            StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions11[a], cardRotations11[a], "OnHand", false, false, 0.1f, true));
                        else
                            StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions11[a], cardRotations11[a], "OnHand", false, false, 0.1f));

                        UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder((3 * a + 3));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-seats every card after a sort, using the 10-slot tables for a 10-card hand and the
    /// 11-slot tables otherwise. Cards tagged "Moving" keep their motion, depth and sorting order
    /// but still get their new base slot. All other cards are restacked and sent to their slot, and
    /// unlike GoCardPlaces this does not check whether a card is being touched. When the loop ends,
    /// ActivateSort is started to make the sort button interactable.
    /// </summary>
    void GoCardPlacesSort()
    {
        for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
        {
            if (UltimateController.Instance.myCards.Count == 10)
            {
                if (UltimateController.Instance.myCards[a].tag == "Moving")
                {
                }
                else
                {
                    UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                        UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                    UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder(3 * a + 3);
                    StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions[a], cardRotations[a], "OnHand"));
                }
                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations[a];
            }
            else
            {

                if (UltimateController.Instance.myCards[a].tag == "Moving")
                {
                }
                else
                {
                    UltimateController.Instance.myCards[a].transform.localPosition = new Vector3(UltimateController.Instance.myCards[a].transform.localPosition.x,
                        UltimateController.Instance.myCards[a].transform.localPosition.y, (-(a + 1) * 0.1f));
                    UltimateController.Instance.myCards[a].GetComponent<Cards>().IncreasesortingOrder(3 * a + 3);
                    StartCoroutine(MoveRotate(UltimateController.Instance.myCards[a], cardPositions11[a], cardRotations11[a], "OnHand"));
                }
                UltimateController.Instance.myCards[a].GetComponent<Cards>().basePos = cardPositions11[a];
                UltimateController.Instance.myCards[a].GetComponent<Cards>().baseRotation = cardRotations11[a];
            }

        }
        StartCoroutine(ActivateSort());
    }

    /// <summary>
    /// Waits 0.51 s of unscaled time, so the sort button comes back even when Time.timeScale is
    /// zero or reduced.
    /// </summary>
    IEnumerator ActivateSort()
    {
        yield return new WaitForSecondsRealtime(0.51f);
        sortButton.GetComponent<Button>().interactable = true;
    }
    #endregion

    #region Buttons and Emoji stuff
    /// <summary>
    /// Adds (end - begin) / 10 to the x and y scale ten times, time / 10 apart, and leaves z alone.
    /// The change is relative: the object grows by end - begin from whatever scale it has, not to
    /// end. For begin 1, end 1.5 and time 0.5, x and y rise by 0.05 every 0.05 s.
    /// </summary>
    IEnumerator GrowScale(GameObject go, float begin, float end, float time, string type)
    {

        float diff = (end - begin) / 10;
        for(int a = 0; a < 10; a++)
        {

            go.transform.localScale += new Vector3(diff,diff,0);
            begin += diff;
            yield return new WaitForSeconds(time/10);
        }
    }
    /// <summary>
    /// Toggles one of two emoji panels. During play it also flips emojiCardBlocker and clears
    /// holdingCard when the blocker is being hidden. The clip is chosen from emojiOpen before that
    /// flag flips, so the flag must stay in step with the animator. With isEndGame it toggles the
    /// end-game panel and its own flag, with no blocker.
    /// </summary>
    public void EmojiButtonPressed(bool isEndGame = false)
    {
        if (!isEndGame)
        {
            if (emojiCardBlocker.activeSelf)
            {
                emojiCardBlocker.SetActive(false);
                UltimateController.Instance.holdingCard = false;
            }
            else
            {
                emojiCardBlocker.SetActive(true);
            }
            if (emojiOpen)
                emojiAnim.Play("EmojiClose");
            else
                emojiAnim.Play("EmojiOpen");

            emojiOpen = !emojiOpen;
        }
        else
        {
            if (emojiOpenEndGame)
                emojiAnimEndGame.Play("EmojiClose");
            else
                emojiAnimEndGame.Play("EmojiOpen");

            emojiOpenEndGame = !emojiOpenEndGame;
        }
    }


    /// <summary>
    /// Shows the chosen emoji over the local player, sends it to the peer in an online game and
    /// closes the picker.
    /// </summary>
    public void EmojiSelect(int emojiIndex)
    {
        Debug.Log("emoji select: " + emojiIndex);
        isNoText = true;
        emojiCardBlocker.SetActive(false);
        // Cancelling the pending CloseEmoji before invoking it again makes a new pick restart the
        // three-second timer, so the earlier timer cannot fade the new emoji early.
        CancelInvoke("CloseEmoji");
        emojiOpen = false;
        // The sprite comes from Resources at Profile/Emojis/<emoticonPackId>/emoji_<emojiIndex>;
        // index 3 ends in emoji_3. The fade clip name also carries the pack id, so each pack needs
        // its own sprites and an animator state named "EmojiFade+_" plus the id.
        emojiPlayer.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + UltimateController.Instance.playerProfileClass.emoticonPackId + "/emoji_" + emojiIndex.ToString(), typeof(Sprite));
        emojiPlayer.GetComponent<Animator>().Play("EmojiFade+_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
        Debug.Log("EmojiFade+_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
        Invoke("CloseEmoji", 3f);
        // The message is sent reliably as code 208 with the pack id in key 1 and the index in key
        // 2, addressed only to playerProfileClass.peerId. In an offline game nothing is sent and,
        // unlike EmojiTextSelect, no offline coroutine is started.
        if (!UltimateController.Instance.noServerGame)
        {
            using (RTData data = RTData.Get())
            {
                data.SetString(1, UltimateController.Instance.playerProfileClass.emoticonPackId);
                data.SetInt(2, emojiIndex);
                GSHelper.Instance.GameSparksRt.SendData(208, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("emoji sent");
            }
        }    

        // The analytics label joins the pack id and the index; pack id p with index 3 gives
        // "p_index:3".
        googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("InGame")
                    .SetEventAction("Emoji")
                    .SetEventLabel(UltimateController.Instance.playerProfileClass.emoticonPackId + "_index:" + emojiIndex.ToString()));

        // Playing EmojiClose after setting emojiOpen to false keeps the picker flag matched to the
        // panel, so the next EmojiButtonPressed opens it again.
        emojiAnim.Play("EmojiClose");
        UltimateController.Instance.holdingCard = false;
    }

    /// <summary>
    /// Text messages take their line from the first dialog set, so dialogIndex must be a valid
    /// index into dialogList. They go out as code 212 with the dialog type in key 1.
    /// </summary>
    public void EmojiTextSelect(int dialogIndex)
    {
        isText = true;
        emojiCardBlocker.SetActive(false);
        CancelInvoke("CloseTextEmoji");
        emojiOpen = false;
        // The line is read from dialogs[0] when the pick is made, and the same index is what goes
        // over the network.
        textEmojiPlayer.transform.GetChild(0).GetComponent<Text>().text = UltimateController.Instance.dialogs[0].dialogList[dialogIndex];
        textEmojiPlayer.GetComponent<Animator>().Play("EmojiTextFade+");
        Invoke("CloseTextEmoji", 3f);
        if (!UltimateController.Instance.noServerGame)
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, UltimateController.Instance.dialogs[0].dialogType);
                data.SetInt(2, dialogIndex);
                GSHelper.Instance.GameSparksRt.SendData(212, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("emoji sent");
            }
        }
        else
        {
            // With no peer in an offline game, the pick is passed to NoServerTextEmojiSend instead
            // of being sent.
            StartCoroutine(NoServerTextEmojiSend(dialogIndex, false));
        }

        googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("InGame")
                    .SetEventAction("EmojiText"));

        // As with picture emojis, closing the picker here matches the emojiOpen = false set above.
        emojiAnim.Play("EmojiClose");
        UltimateController.Instance.holdingCard = false;
    }

    /// <summary>
    /// Reads the pack id when it runs, three seconds after the pick, to name the fade-out state
    /// that pairs with the pack's fade-in.
    /// </summary>
    void CloseEmoji()
    {
        emojiPlayer.GetComponent<Animator>().Play("EmojiFade-_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
    }
    void CloseTextEmoji()
    {
        textEmojiPlayer.GetComponent<Animator>().Play("EmojiTextFade-");
    }

    /// <summary>
    /// End-game version of EmojiSelect: the same sprite and fade clip go to both emojiPlayerEndGame
    /// and emojiPlayerEndGame2, and there is no card blocker to hide. The same code 208 message is
    /// sent, and CloseEmojiEndGame later fades both players together.
    /// </summary>
    public void EmojiSelectEndGame(int emojiIndex)
    {
        isNoText = true;
        CancelInvoke("CloseEmojiEndGame");
        emojiOpenEndGame = false;
        emojiPlayerEndGame.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + UltimateController.Instance.playerProfileClass.emoticonPackId + "/emoji_" + emojiIndex.ToString(), typeof(Sprite));
        emojiPlayerEndGame.GetComponent<Animator>().Play("EmojiFade+_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
        emojiPlayerEndGame2.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load("Profile/Emojis/" + UltimateController.Instance.playerProfileClass.emoticonPackId + "/emoji_" + emojiIndex.ToString(), typeof(Sprite));
        emojiPlayerEndGame2.GetComponent<Animator>().Play("EmojiFade+_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
        Invoke("CloseEmojiEndGame", 3f);

        if (!UltimateController.Instance.noServerGame)
        {
            using (RTData data = RTData.Get())
            {
                data.SetString(1, UltimateController.Instance.playerProfileClass.emoticonPackId);
                data.SetInt(2, emojiIndex);
                GSHelper.Instance.GameSparksRt.SendData(208, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("emoji sent");
            }
        }

            googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("InGame")
                    .SetEventAction("Emoji")
                    .SetEventLabel(UltimateController.Instance.playerProfileClass.emoticonPackId + "_index:" + emojiIndex.ToString()));

        emojiAnimEndGame.Play("EmojiClose");
        UltimateController.Instance.holdingCard = false;
    }
    /// <summary>
    /// End-game version of EmojiTextSelect: it writes the same dialog line to both end-game text
    /// players and fades both after three seconds. It sends the same code 212 message online or
    /// starts NoServerTextEmojiSend offline.
    /// </summary>
    public void EmojiTextSelectEndGame(int dialogIndex)
    {
        isText = true;
        CancelInvoke("CloseTextEmojiEndGame");
        emojiOpenEndGame = false;
        textEmojiPlayerEndGame.transform.GetChild(0).GetComponent<Text>().text = UltimateController.Instance.dialogs[0].dialogList[dialogIndex];
        textEmojiPlayerEndGame.GetComponent<Animator>().Play("EmojiTextFade+");
        textEmojiPlayerEndGame2.transform.GetChild(0).GetComponent<Text>().text = UltimateController.Instance.dialogs[0].dialogList[dialogIndex];
        textEmojiPlayerEndGame2.GetComponent<Animator>().Play("EmojiTextFade+");
        Invoke("CloseTextEmojiEndGame", 3f);

        if (!UltimateController.Instance.noServerGame)
        {
            using (RTData data = RTData.Get())
            {
                data.SetInt(1, UltimateController.Instance.dialogs[0].dialogType);
                data.SetInt(2, dialogIndex);
                GSHelper.Instance.GameSparksRt.SendData(212, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("emoji sent");
            }
        }
        else
        {
            StartCoroutine(NoServerTextEmojiSend(dialogIndex, false));
        }
        googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("InGame")
                    .SetEventAction("EmojiText"));

        emojiAnimEndGame.Play("EmojiClose");
        UltimateController.Instance.holdingCard = false;
    }

    void CloseEmojiEndGame()
    {
        emojiPlayerEndGame.GetComponent<Animator>().Play("EmojiFade-_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
        emojiPlayerEndGame2.GetComponent<Animator>().Play("EmojiFade-_" + UltimateController.Instance.playerProfileClass.emoticonPackId);
    }
    void CloseTextEmojiEndGame()
    {
        textEmojiPlayerEndGame.GetComponent<Animator>().Play("EmojiTextFade-");
        textEmojiPlayerEndGame2.GetComponent<Animator>().Play("EmojiTextFade-");
    }

    #endregion
    #region Knock Stuff
    /// <summary>
    /// Ends the round with a knock. The MiddleButtonAnim "KnockGo" clip and the finish sound play
    /// in both offline and online games.
    /// </summary>
    public void KnockButtonPressed()
    {
        Debug.Log("knock pressed");
        MiddleButtonAnim.Play("KnockGo");
        if (UltimateController.Instance.noServerGame)
        {
            // Offline, the state moves to EndGame, each hand card's collider is turned off, the
            // result is recorded as Knock and NoServerGameEnd(0) runs.
            UltimateController.Instance.gameState = GameStates.EndGame;
            for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
            {
                UltimateController.Instance.myCards[a].GetComponent<BoxCollider2D>().enabled = false;
            }
            noServerEndResult = gameEnds.Knock;
            NoServerGameEnd(0);
        }
        else
        {
            // Online, the timeout flag and the EndGame state are set before the hand is serialized
            // and sent.
            UltimateController.Instance.GinKnockTimeoutFlag = true;
            UltimateController.Instance.gameState = GameStates.EndGame;
            List<CardInfoNoServer> restOfHand = new List<CardInfoNoServer>();
            // The knocking card is the deadwood at the index FindDiscardCard returns. It is
            // converted to the server card form and serialized on its own.
            GameObject target = UltimateController.Instance.deadwoods[FindDiscardCard()];
            string knockingCard = FSerializer.ToJson(ClientCardToServerCard(target.GetComponent<Cards>()));
            // The hand is copied so that removing the knocking card does not change myCards
            // itself.
            List<GameObject> tempMyCards = new List<GameObject>();
            for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
            {
                tempMyCards.Add(UltimateController.Instance.myCards[a]);
            }
            // List.Remove drops only the first match; if target is not in myCards, the whole hand
            // goes into restOfHand.
            tempMyCards.Remove(target);
            ConvertCards(restOfHand, tempMyCards);
            string knockingDeadCard = FSerializer.ToJson(restOfHand);
            Debug.Log(knockingCard);
            Debug.Log(knockingDeadCard);
            using (RTData data = RTData.Get())
            {
                // Code 205 carries the remaining hand in key 1 and the knocking card in key 2,
                // sent reliably to peerId.
                data.SetString(1, knockingDeadCard);
                data.SetString(2, knockingCard);
                GSHelper.Instance.GameSparksRt.SendData(205, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { UltimateController.Instance.playerProfileClass.peerId });
                Debug.Log("knock message is sent");
            }
            // Colliders are turned off in the same call as the send, so the hand stops taking
            // input in the frame of the knock.
            for (int a = 0; a < UltimateController.Instance.myCards.Count; a++)
            {
                UltimateController.Instance.myCards[a].GetComponent<BoxCollider2D>().enabled = false;
            }
        }
        soundManager.Play(audioSources.finish);
    }
    #endregion

}
