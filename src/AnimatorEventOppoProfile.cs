/*
 * Animation-event handlers for the opponent stats panel. Every second OppoStatAnim call queues
 * both reverse animations. AvtivateBgButton makes the background and profile buttons clickable
 * again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimatorEventOppoProfile : MonoBehaviour
{
    public Animator oppoStatAnimPart1Reverse;
    public Animator oppoStatAnimPart2Reverse;
    public Button oppoStatsBg;
    public Button oppoProfileButton;

    bool firstEventSeen = false;

    public void OppoStatAnim()
    {
        // Starts false, so the first call only sets it and the second clears it and plays.
        firstEventSeen = !firstEventSeen;
        if (!firstEventSeen)
            Invoke("AnimPlay", 0.001f);
    }

    private void AnimPlay()
    {
        oppoStatAnimPart1Reverse.Play("OppoStatAnimPart1Reverse");
        oppoStatAnimPart2Reverse.Play("OppoStatAnimPart2Reverse");        
    }

    public void AvtivateBgButton()
    {
        oppoStatsBg.interactable = true;
        oppoProfileButton.interactable = true;
    }
}
