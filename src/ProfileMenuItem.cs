using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a profile menu tab (frame, charm, card face or back, emoji pack, background),
/// wired in the Inspector and filled by ProfileMenuController.
/// </summary>
public class ProfileMenuItem : MonoBehaviour {

	public Image Image;
	public Image Avatar;
	public Button Button;
	public Image ButtonImage;
	public Text StatusText;
	public GameObject Gold;
	public Text GoldText;
	public GameObject Lock;
	public GameObject LevelLock;
	public Text LevelUnlockText;
}
