using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of one friend in the send-gold and send-gift grids; fields are wired in the Inspector.
/// </summary>
public class InboxFriendItem : MonoBehaviour {

	public Image Frame;
	public Image Charm;
	public Text Level;
	public GameObject Name;
	public GameObject Avatar;
	public Button Button;
	public GameObject SendGiftObj;
}
