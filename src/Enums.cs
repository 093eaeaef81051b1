using UnityEngine;
/// <summary>
/// Holds no members; it is only a MonoBehaviour shell.
/// </summary>
public class Enums : MonoBehaviour
{
}
