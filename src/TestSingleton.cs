/*
 * A MonoSingleton subclass holding one public animTime value.
 */
using UnityEngine;

public class TestSingleton : MonoSingleton<TestSingleton>
{
    public float animTime;
}
