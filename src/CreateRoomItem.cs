using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The create-room pop-up's parts, wired in the Inspector and filled by MainMenuController and
/// SocialController: the bet slider and limits, the score and game type options, and both players.
/// </summary>
public class CreateRoomItem : MonoBehaviour {

	public Slider BetSlider;
	public GameObject GameTypeOption1, GameTypeOption2;
	public GameObject ScoreOption1, ScoreOption2;
	public Text MinBet, MaxBet;
	public GameObject CurrentBet;
	public Text MinScore1, MinScore2, MaxScore1, MaxScore2;
	public Text JackpotText;
	public Text PlayButtonText, CancelButtonText;

	public Image MyAvatar, MyFrame;
	public Text MyName, MyLevel;
	public GameObject MyGoldIcon, MyGoldText;

	public Image OppoAvatar, OppoFrame;
	public Text OppoName, OppoLevel;
	public Image OppoTimeIcon;
	public Animator OppoComeAnim, VsAnim;
}
