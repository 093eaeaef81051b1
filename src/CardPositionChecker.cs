/*
 * Keeps the local player's hand laid out in a fan. Each frame, Update snaps every card of
 * UltimateController.Instance.myCards to a fixed slot chosen by the card's list index, using the
 * ten-card or eleven-card tables by hand size. Cards tagged Moving or DontTouch are skipped, so a
 * routine that sets those tags owns the card until it clears them. GoCardPlacesFast and
 * MoveRotateFast glide cards to the same slots instead. They tag each card DontTouch while it
 * moves and re-read its slot on every step. GetLayouts hands out the four tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardPositionChecker : MonoBehaviour
{

    /// <summary>
    /// Slot positions for a ten-card hand, left to right. z falls by 0.1 per slot, so each card has
    /// its own depth and the cards overlap in index order.
    /// </summary>
    private List<Vector3> cardPositions = new List<Vector3>()
        {
            new Vector3(-5.21f,  -3.90f,  -0.200f),
            new Vector3(-4.09f,  -3.35f,  -0.300f),
            new Vector3(-2.89f,  -2.92f,  -0.400f),
            new Vector3(-1.67f,  -2.62f,  -0.500f),
            new Vector3(-0.42f,  -2.37f,  -0.600f),
            new Vector3(0.80f,   -2.32f,  -0.700f),
            new Vector3(2.06f,   -2.53f,  -0.800f),
            new Vector3(3.22f,   -2.88f,  -0.900f),
            new Vector3(4.42f,   -3.23f,  -1.000f),
            new Vector3(5.57f,   -3.78f,  -1.100f)
        };


    /// <summary>
    /// Z rotations matching cardPositions index for index: 21 degrees on the far left down to -20
    /// on the far right, which tilts the cards into the fan.
    /// </summary>
    private List<Vector3> cardRotations = new List<Vector3>()
        {
            new Vector3(0f, 0f,  21f),
            new Vector3(0f, 0f,  16f),
            new Vector3(0f, 0f,  11.2f),
            new Vector3(0f, 0f,  7.5f),
            new Vector3(0f, 0f,  3.3f),
            new Vector3(0f, 0f, -3.34f),
            new Vector3(0f, 0f, -8f),
            new Vector3(0f, 0f, -12.3f),
            new Vector3(0f, 0f, -15f),
            new Vector3(0f, 0f, -20f)
        };

    /// <summary>
    /// Eleven-card slots, symmetric about x = 0, with index 5 centred at (0, -2.35). z again falls
    /// by 0.1 per slot.
    /// </summary>
    private List<Vector3> cardPositions11 = new List<Vector3>()
        {
            new Vector3(-5.34f, -4.00f,  -0.100f),
            new Vector3(-4.37f, -3.45f,  -0.200f),
            new Vector3(-3.30f, -3.05f,  -0.300f),
            new Vector3(-2.20f, -2.70f,  -0.400f),
            new Vector3(-1.10f, -2.45f,  -0.500f),
            new Vector3(0.0f,  -2.35f,  -0.600f),
            new Vector3(1.10f,  -2.45f,  -0.700f),
            new Vector3(2.20f,  -2.70f,  -0.800f),
            new Vector3(3.30f,  -3.05f,  -0.900f),
            new Vector3(4.37f,   -3.45f,  -1.000f),
            new Vector3(5.34f,  -4.00f,  -1.100f)
        };


    /// <summary>
    /// Rotations for the eleven-card slots: 25 down to -25 in 5-degree steps, with 0 for the centre
    /// card.
    /// </summary>
    private List<Vector3> cardRotations11 = new List<Vector3>()
        {
            new Vector3(0f, 0f,  25f),
            new Vector3(0f, 0f,  20f),
            new Vector3(0f, 0f,  15f),
            new Vector3(0f, 0f,  10f),
            new Vector3(0f, 0f,  5f),
            new Vector3(0f, 0f,   0f),
            new Vector3(0f, 0f,   -5f),
            new Vector3(0f, 0f,  -10f),
            new Vector3(0f, 0f,  -15f),
            new Vector3(0f, 0f,  -20f),
            new Vector3(0f, 0f,  -25f)
        };

    /// <summary>
    /// When false, neither Update nor GoCardPlacesFast lays out an eleven-card hand. A ten-card
    /// hand is laid out either way.
    /// </summary>
    public bool is11CardInHandFlag = true;

    /// <summary>
    /// The slots this script snaps the hand to, so the table lays the hand out on the same places:
    /// ten-card positions and rotations, then the eleven-card ones.
    /// </summary>
    public List<Vector3>[] GetLayouts()
    {
        // The lists themselves are returned, not copies, so a caller that edits them changes the
        // slots this script snaps to.
        return new List<Vector3>[] { cardPositions, cardRotations, cardPositions11, cardRotations11 };
    }

    private void Update()
    {
        // Nothing is placed until the controller singleton and its hand both exist.
        if (MonoSingleton<UltimateController>.Instance == null)
            return;    

        if (MonoSingleton<UltimateController>.Instance.myCards == null)
            return;

        // Placement pauses while waitForAnim is set or inGameBugflag is false, and in game states
        // 5 and 6.
        if (!MonoSingleton<UltimateController>.Instance.waitForAnim && MonoSingleton<UltimateController>.Instance.inGameBugflag && MonoSingleton<UltimateController>.Instance.gameState != 5 && MonoSingleton<UltimateController>.Instance.gameState != 6)
        {
            // Only hands of exactly 10 or 11 cards are laid out; any other count is left as it is.
            // The slot is the card's index in myCards, so reordering the list moves cards to new
            // slots on the next frame.
            int handSize = 10;
            if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
            {
                for (var i = 0; i < handSize; i++)
                {
                    // MoveRotateFast tags its card DontTouch, so a gliding card is not snapped
                    // back here each frame.
                    if (MonoSingleton<UltimateController>.Instance.myCards[i].tag != "Moving" && MonoSingleton<UltimateController>.Instance.myCards[i].tag != "DontTouch")
                    {
                        MonoSingleton<UltimateController>.Instance.myCards[i].transform.localPosition = cardPositions[i];

                        MonoSingleton<UltimateController>.Instance.myCards[i].transform.localEulerAngles = cardRotations[i];
                    }
                }
            }
            // With 11 cards the loop runs to handSize + 1 and uses the eleven-card tables.
            if (MonoSingleton<UltimateController>.Instance.myCards.Count == 11 && is11CardInHandFlag)
            {
                for (var i = 0; i < handSize + 1; i++)
                {
                    if (MonoSingleton<UltimateController>.Instance.myCards[i].tag != "Moving" && MonoSingleton<UltimateController>.Instance.myCards[i].tag != "DontTouch")
                    {
                        MonoSingleton<UltimateController>.Instance.myCards[i].transform.localPosition = cardPositions11[i];

                        MonoSingleton<UltimateController>.Instance.myCards[i].transform.localEulerAngles = cardRotations11[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a MoveRotateFast glide for each card that is not tagged Moving or DontTouch, instead
    /// of snapping it.
    /// </summary>
    private void GoCardPlacesFast(bool waitFlag = false)
    {
        int handSize = 10;
        if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10)
        {
            for (var i = 0; i < handSize; i++)
            {
                if (MonoSingleton<UltimateController>.Instance.myCards[i].tag != "Moving" && MonoSingleton<UltimateController>.Instance.myCards[i].tag != "DontTouch")
                {
                    StartCoroutine(MoveRotateFast(MonoSingleton<UltimateController>.Instance.myCards[i], cardPositions[i], cardRotations[i]));
                }
            }
        }
        if (MonoSingleton<UltimateController>.Instance.myCards.Count == 11 && is11CardInHandFlag)
        {
            for (var i = 0; i < handSize + 1; i++)
            {
                if (MonoSingleton<UltimateController>.Instance.myCards[i].tag != "Moving" && MonoSingleton<UltimateController>.Instance.myCards[i].tag != "DontTouch")
                {
                    StartCoroutine(MoveRotateFast(MonoSingleton<UltimateController>.Instance.myCards[i], cardPositions11[i], cardRotations11[i]));
                }
            }
        }
    }

    /// <summary>
    /// Glides go toward pos and angle in steps. Each step removes a tenth of the gap measured when
    /// the target was last set, so the card moves at a steady rate and arrives in about ten steps.
    /// For example, from x = 1.0 to x = 0.0 each step moves 0.1. The loop ends when x and y are
    /// both within 0.051 of pos.
    /// </summary>
    IEnumerator MoveRotateFast(GameObject go, Vector3 pos, Vector3 angle)
    {
        // The tag is saved so it can be put back when the glide ends. A card that is already
        // DontTouch is left to whatever is moving it.
        string tmpTag = go.tag;

        if (go.tag != "DontTouch")
        {
            go.tag = "DontTouch";
            // localEulerAngles gives z in the range 0..360, so a current z above 180 is shifted by
            // -360. For example, at 340 heading for -20, zDif = 360 - 360 = 0, so there is no full
            // spin.
            float zDif = go.transform.localEulerAngles.z - angle.z;

            if (go.transform.localEulerAngles.z > 180)
                zDif -= 360;

            // Velocity X
            float xDifPos = go.transform.localPosition.x - pos.x;
            // Velocity y
            float yDifPos = go.transform.localPosition.y - pos.y;

            while (true)
            {
                if (go == null)
                    break;

                if (go.transform.localPosition.x <= pos.x + 0.051f)
                    if (go.transform.localPosition.x >= pos.x - 0.051f)
                        if (go.transform.localPosition.y <= pos.y + 0.051f)
                            if (go.transform.localPosition.y >= pos.y - 0.051f)
                            {
                                // On arrival the final rotation is set exactly, on world
                                // eulerAngles, because stepping only approaches it.
                                go.transform.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
                                break;
                            }
                // While the card is still in the hand, its slot is looked up again on every step.
                // If cards are added or removed, the glide retargets to the new slot.
                if (MonoSingleton<UltimateController>.Instance.myCards.Contains(go))
                {
                    Vector3 tmpPosition;
                    Vector3 tmpRotation;
                    if (MonoSingleton<UltimateController>.Instance.myCards.Count == 10 && (MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)) != 10)
                    {
                        tmpPosition = cardPositions[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        tmpRotation = cardRotations[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }
                    else
                    {
                        tmpPosition = cardPositions11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                        tmpRotation = cardRotations11[MonoSingleton<UltimateController>.Instance.myCards.IndexOf(go)];
                    }

                    // When the target changes, the gaps are measured again from the current
                    // transform, so the rest of the move again takes about ten steps.
                    if (tmpRotation != angle)
                    {
                        angle = tmpRotation;

                        zDif = go.transform.localEulerAngles.z - tmpRotation.z;
                        if (go.transform.localEulerAngles.z > 180)
                            zDif -= 360;
                        angle = tmpRotation;
                    }

                    if (tmpPosition != pos)
                    {
                        pos = tmpPosition;

                        // Velocity X
                        xDifPos = go.transform.localPosition.x - tmpPosition.x;
                        // Velocity y
                        yDifPos = go.transform.localPosition.y - tmpPosition.y;
                        pos = tmpPosition;
                    }
                }
                // A wait this short ends on the next frame at normal frame rates, so the card in
                // effect moves once per frame.
                yield return new WaitForSeconds(0.0006f);
                if (go != null)
                {
                    // Rotation steps are applied to world eulerAngles and position steps to
                    // localPosition; z of the position is kept.
                    go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, go.transform.eulerAngles.y, (go.transform.eulerAngles.z - (zDif / 10)));
                    go.transform.localPosition = new Vector3(go.transform.localPosition.x - (xDifPos / 10), go.transform.localPosition.y - (yDifPos / 10), go.transform.localPosition.z);
                }
            }
            // The saved tag is restored only if the card still exists. A card destroyed mid-glide
            // ends the loop at the null check.
            if (go != null)
                go.tag = tmpTag;
        }
    }
}
