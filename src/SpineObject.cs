/*
 * Drives Spine animations on a SkeletonGraphic for the shop, logo and level-up screens. Start
 * reads the animation state, then plays the sequence for the first flag that is set. Shop runs a
 * looping coroutine, and the other modes play their first animation once and then loop the second.
 * PlayAnim, StopAnim and PlayAnimWithName let other code replace track 0 later. Disabling the
 * object stops the coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class SpineObject : MonoBehaviour {

    public bool IsShop;
    public bool IsLogo;
    public bool IsLevelUp;
    public bool IsLevelUpPlant;

    public string[] ShopAnimations;
    public string[] LogoAnimations;
    public string[] LevelUpAnimations;
    public string[] LevelUpPlantAnimations;

    SkeletonAnimation skeletonAnimation;
    SkeletonGraphic skeletonGraphic;
    Spine.AnimationState spineAnimationState;
    Skeleton skeleton;

    // Use this for initialization
    void Start () {
        // The SkeletonGraphic has to be on the same object, since every later call uses the state
        // read here.
        skeletonGraphic = GetComponent<SkeletonGraphic>();
        spineAnimationState = skeletonGraphic.AnimationState;
        skeleton = skeletonGraphic.Skeleton;

        // Only the first flag that is true counts, checked in the order shop, logo, level up,
        // plant.
        if (IsShop)
        {
            StartCoroutine(ShopCorroutine());
        }
        else if (IsLogo)
        {
            var time = GetAnimTime(LogoAnimations[0]);
            spineAnimationState.SetAnimation(0, LogoAnimations[0], false);
            // The second animation is queued to start after the first one's full duration and then
            // loops.
            spineAnimationState.AddAnimation(0, LogoAnimations[1], true, time);            
        }
        else if (IsLevelUp)
        {
            var time = GetAnimTime(LevelUpAnimations[0]);
            spineAnimationState.SetAnimation(0, LevelUpAnimations[0], false);
            spineAnimationState.AddAnimation(0, LevelUpAnimations[1], true, time);
        }
        else if (IsLevelUpPlant)
        {
            var time = GetAnimTime(LevelUpPlantAnimations[0]);
            spineAnimationState.SetAnimation(0, LevelUpPlantAnimations[0], false);
            spineAnimationState.AddAnimation(0, LevelUpPlantAnimations[1], true, time);
        }
    }

    /// <summary>
    /// Type 1 plays "animation_01" once, then loops "animation_02". Type 2 loops "animation_02".
    /// Type 3 and any other value loop "animation_04".
    /// </summary>
    public void PlayAnim(int type)
    {
        if (type == 1)
        {
            var time = GetAnimTime("animation_01");
            spineAnimationState.SetAnimation(0, "animation_01", false);
            spineAnimationState.AddAnimation(0, "animation_02", true, time);
        }
        else if (type == 2)
        {
            spineAnimationState.SetAnimation(0, "animation_02", true);
        }
        else if (type == 3)
        {
            spineAnimationState.SetAnimation(0, "animation_04", true);
        }
        else
        {
            spineAnimationState.SetAnimation(0, "animation_04", true);
        }
    }

    public void StopAnim()
    {
        // Track 0 fades to an empty pose over 1 second.
        spineAnimationState.SetEmptyAnimation(0, 1f);
    }

    public void PlayAnimWithName(string name, float delay)
    {
        StartCoroutine(PlayAnimAfterDelay(name, delay));
    }

    IEnumerator PlayAnimAfterDelay(string name, float delay)
    {
        yield return new WaitForSeconds(delay);
        spineAnimationState.SetAnimation(0, name, false);
    }

    float GetAnimTime(string animName)
    {
        return skeletonGraphic.SkeletonData.FindAnimation(animName).Duration;
    }

    /// <summary>
    /// Plays entries in pairs and needs at least six. Counter 0 queues 0 and 1 and waits 2 s;
    /// counter 2 queues 2 and 3 and waits 4 s; counter 4 queues 4 and 5 and waits 2 s, after which
    /// 6 wraps back to 0.
    /// </summary>
    IEnumerator ShopCorroutine()
    {
        int counter = 0;
        while (true)
        {
            var time = GetAnimTime(ShopAnimations[counter]);
            spineAnimationState.SetAnimation(0, ShopAnimations[counter], false);
            counter++;
            spineAnimationState.AddAnimation(0, ShopAnimations[counter], false, time);
            counter++;
            if (counter == 4)
            {
                yield return new WaitForSeconds(4f);
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }
            counter %= 6;            
        }
    }

    /// <summary>
    /// Stops the shop loop and any delayed animation. Start does not run again when the object is
    /// re-enabled.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke();
        StopAllCoroutines();
    }
}
