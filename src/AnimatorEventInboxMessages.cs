/*
 * Lets an animation event destroy the game object this component sits on.
 */
using GameSparks.Api.Responses;
using UnityEngine;

public class AnimatorEventInboxMessages : MonoBehaviour
{
    public void DestroyObject()
    {
        Destroy(this.gameObject);
    }
}
