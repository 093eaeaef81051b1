using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the inbox screen: the messages from the inbox that MainMenuController fetches (gifts to
/// collect, friend requests and match invites to accept or reject), the unread counter, and the
/// friend grid for sending gifts.
/// </summary>
public class InboxController : MonoBehaviour
{
	public MainMenuController mainMenuController;

	public GameObject inboxMenu;
	[Header ("\tMessages")]
	public GameObject messagesContent, inboxEmptyText;
	public InboxItem messageBase;
	[Header ("\tSend Gift")]
	public GameObject sendGiftContent;
	public InboxFriendItem sendGiftFriendCard;
	[Header ("")]
	public GameObject inboxLight;
	public Text messageCountText;
	/// <summary>
	/// Set when the friends or the gifts sent change; the send-gift grid is rebuilt on its next fill.
	/// </summary>
	public bool sendGiftBool = true;

	private List<GameObject> _messages = new List<GameObject> ();
	private List<GameObject> _friendCards = new List<GameObject> ();

	private void OnEnable()
	{
		Listener.newMessage += IncomingMessage;
	}

	private void OnDisable()
	{
		Listener.newMessage -= IncomingMessage;
	}

	/// <summary>
	/// Shows the inbox as it was last filled; the messages count as read.
	/// </summary>
	public void ActivateInbox(){
		MonoSingleton<UltimateController>.Instance.newMessageCount = 0;
		IncomingMessage ();
		inboxMenu.SetActive (true);
		if (sendGiftBool) {
			mainMenuController.GetRemainingTimes ();
		}
	}

	/// <summary>
	/// Fills the messages from the inbox held in UltimateController, newest first, and shows them.
	/// </summary>
	public void GetInboxInfo(){
		for (int i = 0; i < _messages.Count; i++) {
			Destroy (_messages [i]);
		}
		_messages.Clear ();

		Inbox inbox = MonoSingleton<UltimateController>.Instance.inboxClass;
		if (inbox.gifts != null) {
			foreach (Gifts gift in inbox.gifts) {
				Gifts g = gift;
				InsertMessage (g.senderName, g.amount, () => {
					mainMenuController.CollectGift (g.senderId);
					inbox.gifts.Remove (g);
				}, null);
			}
		}
		if (inbox.friends != null) {
			foreach (FriendRequest request in inbox.friends) {
				FriendRequest r = request;
				InsertMessage (r.senderName, -1, () => {
					mainMenuController.FriendRequest (r.senderId, "Accept");
					inbox.friends.Remove (r);
				}, () => {
					mainMenuController.FriendRequest (r.senderId, "Reject");
					inbox.friends.Remove (r);
				});
			}
		}
		if (inbox.matches != null) {
			foreach (FriendChallange challenge in inbox.matches) {
				FriendChallange c = challenge;
				InsertMessage (c.ownerProfile.displayName, c.bet, () => {
					mainMenuController.LobbyRequest (c.roomId, c.score, (int)c.bet, c.ownerId, "Accept");
					inbox.matches.Remove (c);
				}, () => {
					mainMenuController.LobbyRequest (c.roomId, c.score, (int)c.bet, c.ownerId, "Decline");
					inbox.matches.Remove (c);
				});
			}
		}
		inboxEmptyText.SetActive (_messages.Count == 0);

		ActivateInbox ();
		mainMenuController.smallLoadingBool = false;
	}

	/// <summary>
	/// One row 200 below the last; a negative gold hides the gold and a null reject hides that
	/// button. Either button answers the message and fills the list again without it.
	/// </summary>
	void InsertMessage(string senderName, float gold, Action accept, Action reject){
		InboxItem inboxItem = Instantiate (messageBase);
		Utilities.InsertName (senderName, inboxItem.Name);
		inboxItem.Gold.SetActive (gold >= 0);
		if (gold >= 0) {
			Utilities.InsertGold (inboxItem.Gold, gold);
		}
		inboxItem.AcceptButton.onClick.AddListener (() => { accept (); GetInboxInfo (); });
		inboxItem.RejectButton.gameObject.SetActive (reject != null);
		if (reject != null) {
			inboxItem.RejectButton.onClick.AddListener (() => { reject (); GetInboxInfo (); });
		}
		inboxItem.transform.SetParent (messagesContent.transform, false);
		inboxItem.transform.localPosition = new Vector3 (messageBase.transform.localPosition.x, messageBase.transform.localPosition.y - _messages.Count * 200, messageBase.transform.localPosition.z);
		inboxItem.gameObject.SetActive (true);
		_messages.Add (inboxItem.gameObject);

		RectTransform rect = messagesContent.GetComponent<RectTransform> ();
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 200 * (_messages.Count + 1));
	}

	/// <summary>
	/// Shows the unread count and the light while there are unread messages.
	/// </summary>
	public void IncomingMessage(){
		int count = MonoSingleton<UltimateController>.Instance.newMessageCount;
		messageCountText.text = count.ToString ();
		inboxLight.SetActive (count != 0);
	}

	/// <summary>
	/// Builds the send-gift grid, four friends a row as in the bank, when sendGiftBool asks for it.
	/// </summary>
	public void InsertSendGiftInfoHelper(){
		if (!sendGiftBool) {
			return;
		}
		for (int i = 0; i < _friendCards.Count; i++) {
			Destroy (_friendCards [i]);
		}
		_friendCards.Clear ();

		List<Friends> friends = new List<Friends> ();
		friends.AddRange (MonoSingleton<UltimateController>.Instance.friendsClass.ingames);
		friends.AddRange (MonoSingleton<UltimateController>.Instance.friendsClass.socials);
		for (int i = 0; i < friends.Count; i++) {
			Friends friend = friends [i];
			InboxFriendItem friendItem = Instantiate (sendGiftFriendCard);
			friendItem.SendGiftObj.SetActive (true);
			friendItem.Frame.sprite = (Sprite)Resources.Load ("Profile/Frames/" + friend.frameId, typeof(Sprite));
			friendItem.Charm.sprite = (Sprite)Resources.Load ("Profile/Charms/" + friend.charmId, typeof(Sprite));
			friendItem.Level.text = friend.level.ToString ();
			Utilities.InsertName (friend.displayName, friendItem.Name);
			StartCoroutine (Utilities.LoadImage (friend.imageUrl, friendItem.Avatar));
			friendItem.Button.onClick.AddListener (() => mainMenuController.SendGift (friend.playerId));
			friendItem.transform.SetParent (sendGiftContent.transform, false);
			friendItem.transform.localPosition = new Vector3 (sendGiftFriendCard.transform.localPosition.x + (i % 4) * 360, sendGiftFriendCard.transform.localPosition.y - (i / 4) * 460, sendGiftFriendCard.transform.localPosition.z);
			friendItem.gameObject.SetActive (true);
			_friendCards.Add (friendItem.gameObject);
		}
		sendGiftBool = false;
	}
}
