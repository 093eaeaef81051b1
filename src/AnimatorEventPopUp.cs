using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatorEventPopUp : MonoBehaviour
{
    bool flag = false;

    /// <summary>
    /// Hides the object on every second call. The first event, presumably from the show animation,
    /// only arms the flag.
    /// </summary>
    public void DisableObject()
    {
        if (flag)
            gameObject.SetActive(false);

        flag = !flag;
    }

    public void DisableForSure()
    {
        gameObject.SetActive(false);
    }
}
