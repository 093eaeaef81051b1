/*
 * Holds the parts of one inbox row; BankController fills Gold, Name and Avatar for transfers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InboxItem : MonoBehaviour {

	public Button AcceptButton;
	public Button RejectButton;
	public Text Level;
	public Image Frame;
	public GameObject Name;
	public GameObject Gold;
	public GameObject Avatar;
}
