/*
 * Plays the title effect a tenth of a second after AvatarEffect is called.
 */
using UnityEngine;

public class AnimatorEventOnProfile : MonoBehaviour
{
    public Animator titleAnim;

    public void AvatarEffect()
    {
        Invoke("AnimPlay", 0.1f);
    }

    private void AnimPlay()
    {
        titleAnim.Play("CreateRoomTitleEffect");
    }
}
