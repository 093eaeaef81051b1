/*
 * Handlers for animation events on this screen's animators. Most of them flip a private bool on
 * each call, so only every other call acts. AnimFinished raises the static animFinish event on
 * every second call. The AvatarEffect methods replay the avatar effect on odd calls, and
 * OverviewOpen shows or hides the overview menu. The rest play fixed states.
 */
using UnityEngine;

public class AnimatorEvent : MonoBehaviour
{
    public GameObject overviewMenu;
    public Animator avatarAnim;
    public Animator avatarAnimOverview;
    public Animator notifAnim;
    public Animator ginAnim;
    public Animator jackpotAnim;

    bool animBegin;
    bool avatarEffect;
    bool avatarEffectOverview;
    bool overviewOpen;
    bool ginFinish = true;

    public delegate void AnimFinish();
    public static event AnimFinish animFinish;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AnimFinished()
    {
        // The flag starts false, so the first call only sets it. The second call clears it and
        // fires animFinish. Subscribers are static, so they hear every instance.
        animBegin = !animBegin;
        if (!animBegin)
            if (animFinish != null)
                animFinish();
    }

    public void AvatarEffect()
    {
        avatarEffect = !avatarEffect;
        if (avatarEffect)
            avatarAnim.Play("CreateRoomAvatarEffect");
    }

    public void OverviewOpen()
    {
        if (overviewOpen)
        {
            overviewMenu.SetActive(false);
            overviewOpen = !overviewOpen;
        }
        else
        {
            overviewMenu.SetActive(true);
            overviewOpen = !overviewOpen;
        }
    }

    public void AvatarEffectOverview()
    {
        avatarEffectOverview = !avatarEffectOverview;
        if (avatarEffectOverview)
            avatarAnimOverview.Play("CreateRoomAvatarEffect");
    }

    public void InGameNotifPopUpClose()
    {
        notifAnim.Play("New State");
    }

    public void GinAnimFinish()
    {
        // ginFinish starts true, so calls 1, 3, 5 and so on play the reverse clip, and the calls
        // between them only reset the flag.
        if (ginFinish)
            ginAnim.Play("GinAnimReverse");

        ginFinish = !ginFinish;
    }

    public void JackpotIdleStart()
    {
        jackpotAnim.Play("JackpotIdle");
    }
}
