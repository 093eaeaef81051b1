using UnityEngine;
/// <summary>
/// Holds no members; it is only a MonoBehaviour shell.
/// </summary>
public class Enums : MonoBehaviour
{
}

/// <summary>
/// Curves that Easing.Calculate knows.
/// </summary>
public enum EaseType
{
	None, EaseOutCubic
}

/// <summary>
/// The one-shot sounds SoundManager.Play picks from.
/// </summary>
public enum audioSources
{
	distribute, draw, gold, finish, endRound, click
}

/// <summary>
/// Where a card is drawn from, as the realtime packets number it.
/// </summary>
public enum cardPlace
{
	deck = 1, discard = 2
}
