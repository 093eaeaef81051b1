using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One table of the main menu's table scroll: its bet range, its lock screen and its Spine
/// animation.
/// </summary>
public class TableItem : MonoBehaviour {

	public Text MinBet, MaxBet;
	public Text UnlockText;
	public GameObject LockPrice;
	public GameObject LockScreen;
	public SpineObject Anim;

	/// <summary>
	/// 1 when the table comes into focus, 3 when it leaves it, 4 while it waits at the side.
	/// </summary>
	public void PlayAnim(int type)
	{
		Anim.PlayAnim(type);
	}
}
