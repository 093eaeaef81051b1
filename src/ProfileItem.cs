/*
 * Holds a profile display's frame, avatar, emoji and charm images, its text fields and its winner
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProfileItem : MonoBehaviour {
	public Image Frame;
	public Image Avatar;
	public Image Emoji;
	public Image Charm;
	public Text GoldText;
	public Text LevelText;
	public Text ChatText;
	public Text NameText;
	public GameObject WinnerEffect;
}
