/*
 * Spins the object clockwise about z by RotateSpeed degrees every frame.
 */
using UnityEngine;

public class ShineRotate : MonoBehaviour
{
    public float RotateSpeed = 0.5f;

    void Update()
    {
        transform.Rotate(new Vector3(0,0,-RotateSpeed));
    }
}
