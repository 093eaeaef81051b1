using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatorEventPopUp : MonoBehaviour
{
    bool shown = false;

    /// <summary>
    /// Hides the object on every second call. The first event, presumably from the show animation,
    /// only sets shown.
    /// </summary>
    public void DisableObject()
    {
        if (shown)
            gameObject.SetActive(false);

        shown = !shown;
    }

    public void DisableForSure()
    {
        gameObject.SetActive(false);
    }
}
