/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    void Start()
    {
    }


    void Update()
    {
    }
}
