/*
 * Plays the SkeletonGraphic's play_default animation in a loop on track 0 from the start. While
 * StopAnim is set, each left click fades that track out to an empty animation over one second and
 * queues the loop to start again later.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SpineTest : MonoBehaviour
{

    private SkeletonAnimation skeletonAnimation;
    private SkeletonGraphic skeletonGraphic;
    public Spine.AnimationState spineAnimationState;
    public Skeleton skeleton;
    private float _animTime;
    public bool StopAnim = true;
    // Start is called before the first frame update
    void Start()
    {
        skeletonGraphic = GetComponent<SkeletonGraphic>();
        
        spineAnimationState = skeletonGraphic.AnimationState;
        skeleton = skeletonGraphic.Skeleton;
        
        // The skeleton data must contain an animation named play_default; FindAnimation returns
        // null otherwise, and reading Duration then throws.
        _animTime = skeletonGraphic.SkeletonData.FindAnimation("play_default").Duration;
        Debug.Log("animTime: " + _animTime);

            spineAnimationState.SetAnimation(0, "play_default", true);

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            MouseDown();
          
        }
    }

    public void MouseDown()
    {
        if(StopAnim)
        {
            spineAnimationState.SetEmptyAnimation(0, 1.0f);
            // A positive delay counts from the start of the empty entry queued just before, so the
            // loop comes back five seconds after the click.
            spineAnimationState.AddAnimation(0, "play_default", true, 5.0f);
        }
    }

    IEnumerator Anim()
    {
        while (true)
        {

            yield return new WaitForSeconds(5f);
        }
    }
}
