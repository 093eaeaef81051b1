/*
 * Plays the bank, gift and inbox flows of the main menu against a scripted backend. Canned answers
 * are set in answers before an action and server messages are pushed with Push. The tests then
 * check the requests sent, the gold kept in UltimateController, and the pop-ups and list rows
 * shown. Helpers open the bank or the inbox and press the first friend's card, so each test starts
 * from that screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 10: gold transfers in the bank, gifts and the inbox.</summary>
public class GiftTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with the player backend
	/// already set up.
	/// </summary>
	public GiftTests() { PlayerBackend(); }

	static UltimateController UC => UltimateController.Instance;

	/// <summary>The menu, then the bank's first friend card pressed.</summary>
	BankController BankCard(out MainMenuController menu)
	{
		menu = ToMenu();
		BankController bank = menu.GetComponent<BankController>();
		menu.OpenBank();
		// The first row of the send-gold list must be the expected friend, whose id f1 the
		// transfer request then carries.
		InboxFriendItem card = bank.sendGoldContent.transform.GetChild(0).GetComponent<InboxFriendItem>();
		Assert.Equal("Bob R.", card.Name.Text());
		card.Button.onClick.Invoke();
		EngineHost.Run(10);
		return bank;
	}

	[Fact]
	public void GoldIsSentToAFriendFromTheBank()
	{
		answers["TRANSFER_GOLD"] = "{'scriptData':{'fee':50}}";
		BankController bank = BankCard(out MainMenuController menu);
		Assert.Equal(600f, bank.Slider.maxValue); // 75% of the player's 800 gold
		bank.Slider.value = 574;
		bank.SendButton.onClick.Invoke();
		EngineHost.Run(10);

		// 574 on the slider goes out as an amount of 570.
		Assert.True(requests.Has("TRANSFER_GOLD", "\"receiverId\":\"f1\"", "\"amount\":570"));
		// Worked: 800 − (570 − 50) = 280.
		Assert.Equal(280, UC.playerProfileClass.gold); // the amount less the backend's fee is taken
		Assert.Contains("PopUpCome", menu.transactionSentPopUp.Played());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void GoldCannotBeSentWithSevenHundredGoldOrLess()
	{
		// Editing the default answer's text works only while it holds 'gold':800 literally, and
		// 700 is the limit named in the test.
		answers["GET_PLAYER_INFO"] = answers["GET_PLAYER_INFO"].Replace("'gold':800", "'gold':700");
		BankController bank = BankCard(out MainMenuController menu);
		Assert.Contains("PopUpCome", menu.noMoneyPopUp.Played());
		Assert.Empty(bank.SendGoldScreen.Played());
		// No transfer request is sent at all when gold is too low.
		Assert.Equal(0, Requests("TRANSFER_GOLD"));
	}

	[Fact]
	public void GoldTransferReceivedIsCreditedShownAndListedInTheBank()
	{
		MainMenuController menu = ToMenu();
		BankController bank = menu.GetComponent<BankController>();
		Push("GOLD_TRANSFER", "{'transaction':{'senderId':'f1','senderGold':500,'receiverGold':450,'fee':50,'extra':{'senderName':'Bob'}}}");
		EngineHost.Run(3);

		// The receiverGold of 450 is added to the 800 loaded at login: 800 + 450 = 1250.
		Assert.Equal(1250, UC.playerProfileClass.gold);
		Assert.Equal("Bob has sent you 450 gold from bank", menu.giftTransactionCamePopUp.PopUpText());
		Assert.Contains("PopUpCome", menu.giftTransactionCamePopUp.Played());
		menu.GiftTransactionCameClaimButton(); // a transfer notice: OKAY collects nothing
		EngineHost.Run(10);
		Assert.Equal(0, Requests("COLLECT_GIFT"));
		Assert.Equal("PopUpGo", menu.giftTransactionCamePopUp.Played().Last());

		// Tab 2 fills transactionsContent, where the transfer just received is the first row.
		bank.BankButtonPressed(2);
		InboxItem listed = bank.transactionsContent.transform.GetChild(0).GetComponent<InboxItem>();
		Assert.Equal("450", listed.Gold.Text());
		Assert.Equal("Bob", listed.Name.Text());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void ATransferKeptForTheBankIsListedOnce()
	{
		MainMenuController menu = ToMenu();
		BankController bank = menu.GetComponent<BankController>();
		menu.OpenCrateRoom(0);
		menu.OnFindMatchButton();   // no pop-ups while searching: the transfer is kept for the bank's list
		Push("GOLD_TRANSFER", "{'transaction':{'senderId':'f1','senderGold':500,'receiverGold':450,'fee':50,'extra':{'senderName':'Bob'}}}");
		EngineHost.Run(3);
		menu.CloseCreateRoom();
		menu.OpenBank();
		bank.BankButtonPressed(2);
		EngineHost.Step();
		// There is exactly one row, so opening the tab does not list the kept transfer a second
		// time.
		Assert.Equal(1, bank.transactionsContent.transform.childCount);
		Push("GOLD_TRANSFER", "{'transaction':{'senderId':'f2','senderGold':500,'receiverGold':450,'fee':50,'extra':{'senderName':'Cy'}}}");
		EngineHost.Run(3);   // shown in its pop-up, and listed when the tab opens again
		bank.BankButtonPressed(2);
		EngineHost.Step();
		// The second transfer adds one row, giving 2.
		Assert.Equal(2, bank.transactionsContent.transform.childCount);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void GiftReceivedIsClaimedFromItsPopUp()
	{
		answers["COLLECT_GIFT"] = "{'scriptData':{'newGold':900}}";
		MainMenuController menu = ToMenu();
		Push("GIFT_RECEIVED", "{'gift':{'senderId':'f1','senderName':'Bob','amount':100}}");
		EngineHost.Run(3);
		Assert.Equal("Bob has sent you a gift of 100 gold", menu.giftTransactionCamePopUp.PopUpText());
		menu.GiftTransactionCameClaimButton();
		EngineHost.Run(10);
		Assert.True(requests.Has("COLLECT_GIFT", "\"senderId\":\"f1\""));
		Assert.Equal(900, UC.playerProfileClass.gold);
	}

	/// <summary>The menu, then the inbox opened with the backend's inbox answer.</summary>
	InboxController Inbox(string inbox)
	{
		MainMenuController menu = ToMenu();
		// The answer is replaced after ToMenu, so the login used the default and only OpenInbox's
		// request gets this one.
		answers["GET_PLAYER_INFO"] = inbox;
		menu.OpenInbox();
		EngineHost.Run(10);
		return menu.GetComponent<InboxController>();
	}

	[Fact]
	public void InboxIsFilledFromTheBackendAndAGiftIsCollected()
	{
		answers["COLLECT_GIFT"] = "{'scriptData':{'newGold':900}}";
		InboxController inbox = Inbox("{'scriptData':{'inbox':{'gifts':[{'senderId':'f1','senderName':'Bob','amount':100}],'friends':[],'matches':[],'transactions':[]}}}");
		Assert.True(inbox.inboxMenu.activeSelf);
		InboxItem gift = inbox.messagesContent.transform.GetChild(0).GetComponent<InboxItem>();
		Assert.Equal("Bob", gift.Name.Text());
		Assert.Equal("100", gift.Gold.Text());
		// A gift row hides its reject button, so accepting is the only choice offered.
		Assert.False(gift.RejectButton.gameObject.activeSelf);

		gift.AcceptButton.onClick.Invoke();
		EngineHost.Run(10);
		Assert.True(requests.Has("COLLECT_GIFT", "\"senderId\":\"f1\""));
		Assert.Equal(900, UC.playerProfileClass.gold);
		// With the only gift collected, the empty-inbox text shows.
		Assert.True(inbox.inboxEmptyText.activeSelf);
		gift.GetComponent<AnimatorEventInboxMessages>().DestroyObject();   // the row's closing animation ends
		EngineHost.Step();
		Assert.True(gift == null);
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void InboxStaysClosedOnABackendErrorAnswer()
	{
		InboxController inbox = Inbox("{'error':{'inbox':'UNKNOWN'}}");
		Assert.False(inbox.inboxMenu.activeSelf);
		// On an error answer the small loading indicator is left showing.
		Assert.True(inbox.mainMenuController.smallLoading.activeSelf);
	}

	[Fact]
	public void UnreadCountsFromTheBackendLightTheInboxAndTheBank()
	{
		MainMenuController menu = ToMenu();
		InboxController inbox = menu.GetComponent<InboxController>();
		BankController bank = menu.GetComponent<BankController>();
		Push("INCOMING_RESULTS", "{'inboxCount':2,'friendRequestCount':0,'transactionsCount':1}");
		EngineHost.Run(3);
		Assert.Equal("2", inbox.messageCountText.text);
		Assert.True(inbox.inboxLight.activeSelf);
		Assert.Equal("1", bank.messageCountText.text);
		Assert.True(bank.bankLight.activeSelf);
		Push("INCOMING_RESULTS", "{'inboxCount':0,'friendRequestCount':0,'transactionsCount':0}");
		EngineHost.Run(3);
		// Counts of zero turn both lights off again.
		Assert.False(inbox.inboxLight.activeSelf);
		Assert.False(bank.bankLight.activeSelf);
	}

	/// <summary>The inbox's send-gift card of the first friend pressed.</summary>
	void SendGiftToFirstFriend()
	{
		// The player-info answer is reused as the inbox answer, and the test below relies on it to
		// put friend f1 first in the send-gift list.
		InboxController inbox = Inbox(answers["GET_PLAYER_INFO"]);
		inbox.sendGiftContent.transform.GetChild(0).GetComponent<InboxFriendItem>().Button.onClick.Invoke();
	}

	[Fact]
	public void GiftSentTooSoonIsRefusedWithTheTimeToWait()
	{
		answers["SEND_GIFT"] = "{'error':{'cause':'ALREADY_SENT','remainingTime':5400000}}";
		SendGiftToFirstFriend();
		EngineHost.Run(10);
		MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
		Assert.True(requests.Has("SEND_GIFT", "\"receiverId\":\"f1\""));
		// 5400000 ms is 5400 s, which is 90 minutes, shown as 01 hours 30 minutes.
		Assert.Equal("Gift is already sent. Wait for 01 hours 30 minutes to send another gift", menu.sendGiftPopUp.PopUpText());
		Assert.Contains("PopUpCome", menu.sendGiftPopUp.Played());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AThrottledGiftIsSentAgainToTheSameFriend()
	{
		// Four throttled answers cover the first send and three resends (1 + 3 = 4), so the
		// request counted fifth is the menu's retry.
		Failing("SEND_GIFT", 4, "{'error':'Throttled'}");
		SendGiftToFirstFriend();
		EngineHost.Run(90);
		// RequestClass sends the throttled request three times more, then the menu's own retry sends it once
		Assert.Equal(5, Requests("\"eventKey\":\"SEND_GIFT\",\"receiverId\":\"f1\""));
	}
}
