/*
 * Drives the bank menu, which has a send-gold tab showing friends as a four-column card grid and a
 * transactions tab listing received transfers. OpenBank builds the grid once from the in-game and
 * social friend lists held by the UltimateController singleton. A card opens a send panel whose
 * slider sets the amount; the panel's send button calls back into the same handler, which passes
 * the amount to MainMenuController.TransferGold. The transactions tab rebuilds its rows from the
 * singleton's inbox transactions on the first visit or when newTransaction is set. Opening that
 * tab also resets the unread count shown by IncomingMessage, which otherwise runs on the
 * Listener.newMessage event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;


public class BankController : MonoBehaviour
{
	public MainMenuController mainMenuController;
	public GoogleAnalyticsV4 googleAnalytics;

	public GameObject bankMenu;
	[Header ("\tSend Gold")]
	public GameObject sendGoldScrollView;
	public GameObject sendGoldContent, sendGoldFriendCard, sendGoldLight, fbInviteScreen, loginScreen;
	[Header ("\tSend Gold Screen")]
	public GameObject MyAvatar;
	public GameObject OppoAvatar;
	public GameObject MyName, OppoName;
	public GameObject SendGoldScreen, MyGoldIcon;
	public Image MyFrame, OppoFrame, MyCharm;
	public Text MyGold, MyLevel;
	public Text SliderMinVal, SliderMaxVal, SliderCurrVal, FinalAmount;
	public Button SendButton;
	public Slider Slider;
	[Header ("\tTransactions")]
	public GameObject transactionsScroll;
	public GameObject transactionsContent, transactionBase, bankEmptyTextTrans;
	[Header ("")]
	public int messageCount;
	public GameObject bankLight;
	public Text messageCountText, messageCountTextTransactions;
	public Button bgDarkButton;

    private void OnEnable()
    {
        // The handler is attached only when the Listener singleton exists at enable time, and
        // OnDisable detaches it under the same check.
        if(MonoSingleton<Listener>.Instance!= null)
        {
            Listener.newMessage += IncomingMessage;
        }
    }

    private void OnDisable()
    {
        if (MonoSingleton<Listener>.Instance != null)
        {
            Listener.newMessage -= IncomingMessage;
        }
    }

    /// <summary>
    /// Shows the menu on the send-gold tab without building the friend grid; OpenBank does the
    /// build.
    /// </summary>
    public void ActivateBank(){
		BankButtonPressed (1);
		bankMenu.SetActive (true);
	}

	/// <summary>
	/// True until OpenBank first builds the friend grid; later opens reuse the existing cards and
	/// allFriends as they are.
	/// </summary>
	public bool bankBool = true;

	public void OpenBank(){
		BankButtonPressed (1);
		if (bankBool) {
			RectTransform bankRect = sendGoldContent.GetComponent<RectTransform> ();

			bankRect.sizeDelta = new Vector2 (bankRect.sizeDelta.x, 570);

			allFriends = new List<Friends> (); //clear all friends
			allFriends.AddRange (MonoSingleton<UltimateController>.Instance.friendsClass.ingames); // first add all ingame friends
			allFriends.AddRange (MonoSingleton<UltimateController>.Instance.friendsClass.socials); // add all socialfriends
			allFriends.Sort (
				delegate(Friends x, Friends y) {
				return x.displayName.CompareTo (y.displayName);
				}
			); // sort alphabetically
			// Height starts at 570 for one row and grows 460 per further row: 8 friends make 2
			// full rows, 570 + 460 = 1030; 9 friends make 2 full rows plus a remainder, 570 + 920
			// = 1490.
			int totalElementsBank = allFriends.Count;
			int lineNumberBank = totalElementsBank / 4;
			int elementsRestBank = totalElementsBank % 4;

			if(elementsRestBank == 0){
				bankRect.sizeDelta = new Vector2 (bankRect.sizeDelta.x, bankRect.sizeDelta.y + 460 * (lineNumberBank - 1));
			}else{
				bankRect.sizeDelta = new Vector2 (bankRect.sizeDelta.x, bankRect.sizeDelta.y + 460 * lineNumberBank);
			}
			//insert
			for (int i=0; i<lineNumberBank; i++) {
				int rowStart = 4 * i;
				for (int j=0; j<4; j++) {
					// Copying j into column, and the row start into rowStart, gives each click
					// lambda its own values; capturing the loop variable directly would make every
					// card see the value j holds after the loop.
					int column = j;
					InboxFriendItem friendItem = Instantiate (sendGoldFriendCard).GetComponent<InboxFriendItem> ();
					friendItem.SendGiftObj.SetActive (true);
					friendItem.Frame.sprite = (Sprite)Resources.Load ("Profile/Frames/" + allFriends[rowStart + column].frameId, typeof(Sprite));
					friendItem.Charm.sprite = (Sprite)Resources.Load ("Profile/Charms/" + allFriends[rowStart + column].charmId, typeof(Sprite));
					friendItem.Level.text = allFriends[rowStart + column].level.ToString ();
					Utilities.InsertName (allFriends [rowStart + column].displayName, friendItem.Name);
					StartCoroutine (Utilities.LoadImage (allFriends [rowStart + column].imageUrl, friendItem.Avatar));
					// The id is the card's index into allFriends, which keeps this sorted order
					// because the list is only rebuilt together with the cards.
					friendItem.Button.onClick.AddListener (() => BankTransactionButtonPressed (friendItem.gameObject, rowStart + column));
					friendItem.transform.SetParent (sendGoldContent.transform, false);
					// Cards sit 360 units apart across and 460 down, offset from the template
					// card's own position.
					friendItem.transform.localPosition = new Vector3 (sendGoldFriendCard.transform.localPosition.x + column * 360, sendGoldFriendCard.transform.localPosition.y - i * 460, sendGoldFriendCard.transform.localPosition.z);
					friendItem.gameObject.SetActive (true);
				}
			}
			// Leftover friends fill the row after the full ones: with 10 friends, indices 8 and 9
			// go to row 2, columns 0 and 1.
			for (int i=0; i<elementsRestBank; i++) {
				int column = i;
				InboxFriendItem friendItem = Instantiate (sendGoldFriendCard).GetComponent<InboxFriendItem> ();
				friendItem.gameObject.SetActive (true);
				friendItem.SendGiftObj.SetActive (true);
				friendItem.Frame.sprite = (Sprite)Resources.Load ("Profile/Frames/" + allFriends[(4 * lineNumberBank) + column].frameId, typeof(Sprite));
				friendItem.Charm.sprite = (Sprite)Resources.Load ("Profile/Charms/" + allFriends[(4 * lineNumberBank) + column].charmId, typeof(Sprite));
				friendItem.Level.text = allFriends[(4 * lineNumberBank) + column].level.ToString ();
				Utilities.InsertName (allFriends [(4 * lineNumberBank) + column].displayName, friendItem.Name);
				StartCoroutine (Utilities.LoadImage (allFriends [(4 * lineNumberBank) + column].imageUrl, friendItem.Avatar));
				friendItem.Button.onClick.AddListener (() => BankTransactionButtonPressed (friendItem.gameObject, (4 * lineNumberBank) + column));
				friendItem.transform.SetParent (sendGoldContent.transform, false);
				friendItem.transform.localPosition = new Vector3 (sendGoldFriendCard.transform.localPosition.x + column * 360, sendGoldFriendCard.transform.localPosition.y - lineNumberBank * 460, sendGoldFriendCard.transform.localPosition.z);

			}
			bankBool = false;
		}
		bankMenu.SetActive (true);

		mainMenuController.smallLoadingBool = false;
	}

	public void BankButtonPressed(int id){
		if (id == 1) {
			googleAnalytics.LogEvent (new EventHitBuilder ()
							.SetEventCategory ("Buttons")
							.SetEventAction ("Bank")
							.SetEventLabel ("SendCoins"));
			bankEmptyTextTrans.SetActive (false);
			fbInviteScreen.SetActive (false);
			loginScreen.SetActive (false);
			// With no friends at all, a Facebook-logged-in player sees the invite screen and any
			// other player the login screen; both were hidden first so only the matching one
			// stays.
			if((MonoSingleton<UltimateController>.Instance.friendsClass.ingames.Count + MonoSingleton<UltimateController>.Instance.friendsClass.socials.Count) == 0 && MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn){
				fbInviteScreen.SetActive (true);
			}else if((MonoSingleton<UltimateController>.Instance.friendsClass.ingames.Count + MonoSingleton<UltimateController>.Instance.friendsClass.socials.Count) == 0 && !MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn){
                loginScreen.SetActive(true);
			}
            sendGoldScrollView.SetActive (true);
			transactionsScroll.SetActive (false);
			transactionsContent.SetActive (false);
		} else if (id == 2) {
			// Resetting the unread count before IncomingMessage makes that call hide both
			// notification lights.
			MonoSingleton<UltimateController>.Instance.transactionsCount = 0;
			IncomingMessage ();
			PrepareTransactionSaveData ();
			googleAnalytics.LogEvent (new EventHitBuilder ()
							.SetEventCategory ("Buttons")
							.SetEventAction ("Bank")
							.SetEventLabel ("Transactions"));
			bankEmptyTextTrans.SetActive (false);
			fbInviteScreen.SetActive (false);
			loginScreen.SetActive (false);
			if (MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Count == 0) {
				bankEmptyTextTrans.SetActive (true);
			} 
			sendGoldScrollView.SetActive (false);
			transactionsScroll.SetActive (true);
			transactionsContent.SetActive (true);
			// Rows are built on the first visit and rebuilt when newTransaction is set; if both
			// hold, InsertTransactionInfo runs twice, but each run clears the previous rows, so
			// the result is the same.
			if(bankBoolTransactions){
				InsertTransactionInfo ();
				bankBoolTransactions = false;
			}
			if (newTransaction) {
				InsertTransactionInfo ();
				newTransaction = false;
			}
		}

	}
	public bool bankBoolTransactions = true;

	/// <summary>
	/// Replaces the rows with one row per transfer; each row adds 200 to the content height starting
	/// from 200.
	/// </summary>
	public void InsertTransactionInfo(){
		if (MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Count != 0) {
			bankEmptyTextTrans.SetActive (false);
		} else {
			bankEmptyTextTrans.SetActive (true);
		}
		RectTransform bankRect = transactionsContent.GetComponent<RectTransform> ();
		// Every row except the template is destroyed; Unity defers Destroy to the end of the
		// frame, so removing children while iterating them works.
		foreach (Transform row in transactionsContent.transform) {
			if (row.gameObject != transactionBase) Destroy (row.gameObject);
		}

		// Example: 3 transfers leave the content 800 high, with rows at the template's y, y - 200
		// and y - 400.
		bankRect.sizeDelta = new Vector2 (bankRect.sizeDelta.x, 200);
		int messageAmount = 0;
		for (int i = 0; i < MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Count; i++) {
			InboxItem inboxItem = Instantiate (transactionBase).GetComponent<InboxItem> ();
			Utilities.InsertGold (inboxItem.Gold, MonoSingleton<UltimateController>.Instance.inboxClass.transactions[i].receiverGold);
			Utilities.InsertName (MonoSingleton<UltimateController>.Instance.inboxClass.transactions[i].extra.senderName, inboxItem.Name);

			// Without a sender image URL the row keeps the template's avatar.
			if (MonoSingleton<UltimateController>.Instance.inboxClass.transactions[i].extra.senderImageUrl != null && MonoSingleton<UltimateController>.Instance.inboxClass.transactions[i].extra.senderImageUrl != string.Empty) {
				StartCoroutine (Utilities.LoadImage (MonoSingleton<UltimateController>.Instance.inboxClass.transactions[i].extra.senderImageUrl, inboxItem.Avatar));
			}
			inboxItem.transform.SetParent (transactionsContent.transform, false);
			Debug.Log ("messageAmount: " + messageAmount);
			Debug.Log ("inboxItem.transform.localPosition: " + inboxItem.transform.localPosition);
			Debug.Log ("transactionBase.transform.localPosition: " + transactionBase.transform.localPosition);
			inboxItem.transform.localPosition = new Vector3 (transactionBase.transform.localPosition.x, transactionBase.transform.localPosition.y - messageAmount * 200, transactionBase.transform.localPosition.z);
			Debug.Log ("inboxItem.transform.localPosition: " + inboxItem.transform.localPosition);
			inboxItem.gameObject.SetActive (true);
			bankRect.sizeDelta = new Vector2 (bankRect.sizeDelta.x, bankRect.sizeDelta.y + 200);
			messageAmount = messageAmount + 1;
		}
	}
	 
	/// <summary>
	/// Friends shown in the send-gold grid, in-game and social together, sorted by display name;
	/// card ids index into this list.
	/// </summary>
	public List<Friends> allFriends;

	/// <summary>
	/// True while the send panel is showing; it switches BankTransactionButtonPressed from opening
	/// the panel to transferring.
	/// </summary>
	private bool sendPanelOpen = false;

	/// <summary>
	/// Called twice per send: first from a friend card to open the panel (sendPanelOpen false), then
	/// from SendButton to transfer (sendPanelOpen true).
	/// </summary>
	private void BankTransactionButtonPressed(GameObject go, int id){
		if (sendPanelOpen) {
			// The cast applies to Slider.value before the divisions, so the amount drops to a
			// multiple of 10: 1257.6 becomes 1250.
			int sendGold = (int)Slider.value/10*10;
			mainMenuController.TransferGold (sendGold, allFriends[id].playerId, go);
			Debug.Log ("transfer of " + sendGold + " gold");
		} else {
			// Players with 700 gold or less get the no-money popup instead of the panel.
			if (MonoSingleton<UltimateController>.Instance.playerProfileClass.gold <= 700) {
				mainMenuController.noMoneyPopUp.SetActive (true);
				mainMenuController.noMoneyPopUp.GetComponent<Animator> ().Play ("PopUpCome");
			} else {
				// The grid stops scrolling while the panel is up; BankTransactionBackButtonPressed
				// turns it back on.
				sendGoldScrollView.GetComponent<ScrollRect> ().enabled = false;
				SendGoldScreen.GetComponent<Animator> ().Play ("Come");

				// Old listeners are removed so the send button only transfers to the friend whose
				// card opened the panel.
				SendButton.onClick.RemoveAllListeners ();
				SendButton.onClick.AddListener (() => BankTransactionButtonPressed (go, id));

				SliderMinVal.text = "500";
				// The range runs from 500 to three quarters of the player's gold, and the slider
				// starts halfway between 500 and the full gold: with 2000 gold the maximum is
				// 1500, the start 1250 and the shown final amount 1125, which is 90 percent of it.
				SliderMaxVal.text = ((int)(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold * 7.5f / 10f)).ToString();
				Slider.minValue = 500;
				Slider.maxValue = (int)(MonoSingleton<UltimateController>.Instance.playerProfileClass.gold * 7.5f / 10f);
				Slider.value = (int)((MonoSingleton<UltimateController>.Instance.playerProfileClass.gold - 500) / 2 + 500);
				Utilities.InsertGold (SliderMaxVal.gameObject, (int)Slider.maxValue*10/10);
				Utilities.InsertGold (SliderCurrVal.gameObject, Slider.value);
				Utilities.InsertGold (FinalAmount.gameObject, (int)(Slider.value * 90f / 100f));
				//oppo information
				Utilities.InsertName (go.transform.GetChild (1).GetComponent<Text> ().text, OppoName);
				Utilities.InsertName (MonoSingleton<UltimateController>.Instance.playerProfileClass.displayName, MyName);
				OppoAvatar.GetComponent<Image> ().sprite = go.transform.GetChild (2).GetChild (0).GetChild (0).GetComponent<Image> ().sprite;
				StartCoroutine (Utilities.LoadImage (allFriends[id].imageUrl, OppoAvatar));
				MyLevel.text = MonoSingleton<UltimateController>.Instance.playerProfileClass.level.ToString ();
				if (MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn) {
					MyAvatar.GetComponent<Image> ().sprite = MonoSingleton<UltimateController>.Instance.facebookProfilePicture;
				} else {
					MyAvatar.GetComponent<Image> ().sprite = (Sprite)Resources.Load ("Profile/Avatars/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.avatarId, typeof(Sprite));
				}
				MyFrame.sprite = (Sprite)Resources.Load ("Profile/Frames/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.frameId, typeof(Sprite));
				MyCharm.sprite = (Sprite)Resources.Load ("Profile/Charms/" + MonoSingleton<UltimateController>.Instance.playerProfileClass.charmId, typeof(Sprite));
				Utilities.InsertGold (MyGold.gameObject, MonoSingleton<UltimateController>.Instance.playerProfileClass.gold);
				// Moves the gold icon left as the formatted gold text grows: 91 units below 4
				// characters, 101 from 4 and 120 from 6; the second check runs after the first and
				// overrides it.
				int x = 91;
				if (MyGold.text.Length >= 4) {
					x = 101;
				} if (MyGold.text.Length >= 6) {
					x = 120;
				}
				MyGoldIcon.transform.localPosition = new Vector3 (-x, MyGoldIcon.transform.localPosition.y, MyGoldIcon.transform.localPosition.z);
				sendPanelOpen = true;
			}
		}
	}

	/// <summary>
	/// Undoes the open step: the grid scrolls again and the next card press opens the panel instead
	/// of sending.
	/// </summary>
	public void BankTransactionBackButtonPressed(){
		sendGoldScrollView.GetComponent<ScrollRect> ().enabled = true;
		SendGoldScreen.GetComponent<Animator> ().Play ("Go");
		sendPanelOpen = false;
	}


	public void BankSliderValueChanged(){
		// Both figures round down to multiples of 10: a slider at 1257 shows 1250, and the final
		// amount 1250 * 9 / 10 = 1125 drops to 1120.
		int sendGold = (int)Slider.value/10*10;
		Utilities.InsertGold (SliderCurrVal.gameObject, sendGold);
		int totalGold = sendGold*9/10/10*10;
		Utilities.InsertGold (FinalAmount.gameObject, totalGold);
	}

	public void BankMenuBackButtonPressed(){
		bankMenu.SetActive (false);
	}

	/// <summary>
	/// A nonzero pending-transfer count goes onto both count labels and lights the notifications;
	/// at zero only the lights are hidden, and the labels keep their last text.
	/// </summary>
	public void IncomingMessage(){
		if (MonoSingleton<UltimateController>.Instance.transactionsCount != 0) {
			messageCount = MonoSingleton<UltimateController>.Instance.transactionsCount;
			messageCountText.text = messageCount.ToString ();
			messageCountTextTransactions.text = messageCount.ToString ();
			sendGoldLight.SetActive (true);
			bankLight.SetActive (true);
		} else {
			sendGoldLight.SetActive (false);
			bankLight.SetActive (false);
		}
	}

	/// <summary>
	/// When set, the next visit to the transactions tab rebuilds the rows and clears this flag.
	/// </summary>
	public bool newTransaction;

	void PrepareTransactionSaveData(){
		// Replaces the singleton's save list with the date, sender gold and sender id of each
		// current transaction, in the same order.
		MonoSingleton<UltimateController>.Instance.transSaveData = new List<TransactionSaveData> ();
		for (int i = 0; i < MonoSingleton<UltimateController>.Instance.inboxClass.transactions.Count; i++) {
			TransactionSaveData transSaveDat = new TransactionSaveData ();
			transSaveDat.date = MonoSingleton<UltimateController>.Instance.inboxClass.transactions [i].date;
			transSaveDat.senderGold = MonoSingleton<UltimateController>.Instance.inboxClass.transactions [i].senderGold;
			transSaveDat.senderId = MonoSingleton<UltimateController>.Instance.inboxClass.transactions [i].senderId;
			MonoSingleton<UltimateController>.Instance.transSaveData.Add (transSaveDat);
		}
	}

	/// <summary>
	/// Moves go toward pos in steps of one tenth of its starting offset, one step per wait, until
	/// both x and y are within 0.051 of the target, so it arrives after about ten steps.
	/// </summary>
	public IEnumerator MoveRotate(GameObject go, Vector3 pos){
		float xDifPos = go.transform.localPosition.x - pos.x;
		float yDifPos = go.transform.localPosition.y - pos.y;
		while(true){
			if (go.transform.localPosition.x <= pos.x+0.051f && go.transform.localPosition.x >= pos.x-0.051f && go.transform.localPosition.y <= pos.y+0.051f && go.transform.localPosition.y >= pos.y-0.051f) {
				break;
			}
			yield return new WaitForSeconds (0.0001f);
			go.transform.localPosition = new Vector3 (go.transform.localPosition.x - xDifPos / 10, go.transform.localPosition.y - yDifPos / 10, go.transform.localPosition.z);
		}
		// Reparenting keeps the world position, and both the dark background button and the moved
		// object's own button are enabled again once it arrives.
		go.transform.SetParent (sendGoldContent.transform, true);
		bgDarkButton.enabled = true;
		go.GetComponent<Button> ().enabled = true;
	}
}
