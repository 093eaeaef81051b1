using UnityEngine;

/// <summary>
/// Has no behaviour; it is attached only as a component.
/// </summary>
public class AnimatorEventAccountSettings : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

}
