/*
 * Holds the parts of one leaderboard entry: name, gold, earned gold, level, rank, avatar, frame,
 * arrow and charm images, text fields, and two object groups.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LeaderboardItem : MonoBehaviour {
	public GameObject Name;
	public GameObject Gold;
	public GameObject Avatar;
	public GameObject GoldEarned;
	public GameObject Level;
	public GameObject Rank;
	public GameObject Button;
	public Image Frame;
	public Image Arrow;
	public Image Charm;
	public Text RankMe;
	public Text TextExplanation;
	public Text TextButton;
	public GameObject NotInListObjs;
	public GameObject ListObjs;
}
