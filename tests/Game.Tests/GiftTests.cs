using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GiftTests : MenuSceneTest
{
	BankController Bank => GameObject.Find("Controller").GetComponent<BankController>();
	InboxController Inbox => GameObject.Find("Controller").GetComponent<InboxController>();

	/// <summary>The friend card prefab of the bank: name at child 1, avatar image at child 2/0/0.</summary>
	BankController BankWithCards()
	{
		BankController bank = Bank;
		InboxFriendItem card = Row<InboxFriendItem>(bank.sendGoldFriendCard);
		card.Name.transform.SetSiblingIndex(1);
		var holder = new GameObject("AvatarMask"); holder.transform.SetParent(card.transform, false); holder.transform.SetSiblingIndex(2);
		var mask = new GameObject("Mask"); mask.transform.SetParent(holder.transform, false);
		Object.Destroy(card.Avatar.GetComponent<Text>()); EngineHost.Step();
		card.Avatar.AddComponent<Image>(); card.Avatar.transform.SetParent(mask.transform, false);
		bank.sendGoldScrollView.AddComponent<ScrollRect>();
		bank.SendGoldScreen.AddComponent<Animator>();
		bank.MyAvatar.AddComponent<Image>(); bank.OppoAvatar.AddComponent<Image>(); bank.MyName.AddComponent<Text>(); bank.OppoName.AddComponent<Text>();
		return bank;
	}

	[Fact]
	public void GoldIsSentToAFriendFromTheBank()
	{
		answer = (key, d) => key == "TRANSFER_GOLD" ? "{\"scriptData\":{\"fee\":100}}" : null;
		OpenMenu();
		BankController bank = BankWithCards();
		Animator sentPopUp = Menu.transactionSentPopUp.AddComponent<Animator>();

		Menu.OpenBank();
		InboxFriendItem card = bank.sendGoldContent.transform.GetChild(0).GetComponent<InboxFriendItem>();
		Assert.Equal("Ann L.", card.Name.GetComponent<Text>().text);
		card.Button.onClick.Invoke();
		Assert.Equal(1500f, bank.Slider.maxValue); // 75% of the player's 2000 gold
		Assert.Equal("Ann L.", bank.OppoName.GetComponent<Text>().text);
		bank.Slider.value = 1004;
		bank.SendButton.onClick.Invoke();
		Settle();

		Assert.True(Sent("TRANSFER_GOLD", "\"receiverId\":\"f1\"", "\"amount\":1000"));
		Assert.Equal(1100, UC.playerProfileClass.gold); // the amount less the backend's fee
		Assert.Contains("PopUpCome", sentPopUp.played);
		Assert.True(NoException());
	}

	[Fact]
	public void GoldCannotBeSentWithSevenHundredGoldOrLess()
	{
		myGold = 700;
		OpenMenu();
		BankController bank = BankWithCards();
		Animator noMoney = Menu.noMoneyPopUp.AddComponent<Animator>();
		Menu.OpenBank();
		bank.sendGoldContent.transform.GetChild(0).GetComponent<InboxFriendItem>().Button.onClick.Invoke();
		Settle();
		Assert.Contains("PopUpCome", noMoney.played);
		Assert.Empty(bank.SendGoldScreen.GetComponent<Animator>().played);
		Assert.False(Sent("TRANSFER_GOLD"));
	}

	[Fact]
	public void GoldTransferReceivedIsCreditedShownAndListedInTheBank()
	{
		OpenMenu();
		Animator popup = Popup(Menu.giftTransactionCamePopUp);
		InboxItem row = Row<InboxItem>(Bank.transactionBase);
		Push("{\"action\":\"GOLD_TRANSFER\",\"content\":{\"transaction\":{\"senderId\":\"f1\",\"senderGold\":500,\"receiverGold\":450,\"fee\":50,\"extra\":{\"senderName\":\"Ann\"}}}}");

		Assert.Equal(2450, UC.playerProfileClass.gold);
		Assert.Equal("Ann has sent you 450 gold from bank", PopupText(Menu.giftTransactionCamePopUp));
		Assert.Contains("PopUpCome", popup.played);
		Menu.GiftTransactionCameClaimButton(); // a transfer notice: OKAY collects nothing
		Settle();
		Assert.False(Sent("COLLECT_GIFT"));
		Assert.Equal("PopUpGo", popup.played.Last());

		Bank.BankButtonPressed(2);
		InboxItem listed = Bank.transactionsContent.transform.GetChild(0).GetComponent<InboxItem>();
		Assert.Equal("450", listed.Gold.GetComponent<Text>().text);
		Assert.Equal("Ann", listed.Name.GetComponent<Text>().text);
		Assert.True(NoException());
	}

	[Fact]
	public void GiftReceivedIsClaimedFromItsPopUp()
	{
		answer = (key, d) => key == "COLLECT_GIFT" ? "{\"scriptData\":{\"newGold\":2100}}" : null;
		OpenMenu();
		Popup(Menu.giftTransactionCamePopUp);
		Push("{\"action\":\"GIFT_RECEIVED\",\"content\":{\"gift\":{\"senderId\":\"f1\",\"senderName\":\"Ann\",\"amount\":100}}}");
		Assert.Equal("Ann has sent you a gift of 100 gold", PopupText(Menu.giftTransactionCamePopUp));
		Menu.GiftTransactionCameClaimButton();
		Settle();
		Assert.True(Sent("COLLECT_GIFT", "\"senderId\":\"f1\""));
		Assert.Equal(2100, UC.playerProfileClass.gold);
	}

	const string InboxAnswer = "{\"scriptData\":{\"inbox\":{\"gifts\":[{\"senderId\":\"f1\",\"senderName\":\"Ann\",\"amount\":100}],"
		+ "\"friends\":[{\"senderId\":\"p9\",\"senderName\":\"Zoe\"}],\"matches\":[],\"transactions\":[]}}}";

	[Fact]
	public void InboxIsFilledFromTheBackendAndItsMessagesAreAnswered()
	{
		answer = (key, d) => key == "GET_PLAYER_INFO" && d.GetString("infoKeys") == "inbox" ? InboxAnswer
			: key == "COLLECT_GIFT" ? "{\"scriptData\":{\"newGold\":2100}}" : null;
		OpenMenu();
		InboxController inbox = Inbox;
		Row<InboxItem>(inbox.messageBase.gameObject); Row<InboxFriendItem>(inbox.sendGiftFriendCard.gameObject);

		Menu.OpenInbox();
		Settle();
		Assert.True(inbox.inboxMenu.activeSelf);
		InboxItem gift = inbox.messagesContent.transform.GetChild(0).GetComponent<InboxItem>();
		InboxItem request = inbox.messagesContent.transform.GetChild(1).GetComponent<InboxItem>();
		Assert.Equal("Ann", gift.Name.GetComponent<Text>().text);
		Assert.Equal("100", gift.Gold.GetComponent<Text>().text);
		Assert.False(gift.RejectButton.gameObject.activeSelf);
		Assert.Equal("Zoe", request.Name.GetComponent<Text>().text);

		gift.AcceptButton.onClick.Invoke();
		request.RejectButton.onClick.Invoke();
		Settle();
		Assert.True(Sent("COLLECT_GIFT", "f1"));
		Assert.True(Sent("FRIEND_REQUEST", "p9", "Reject"));
		Assert.Equal(2100, UC.playerProfileClass.gold);
		Assert.True(inbox.inboxEmptyText.activeSelf);
		Assert.True(NoException());
	}

	[Fact]
	public void InboxStaysClosedOnABackendErrorAnswer()
	{
		answer = (key, d) => key == "GET_PLAYER_INFO" && d.GetString("infoKeys") == "inbox" ? "{\"error\":{\"inbox\":\"UNKNOWN\"}}" : null;
		OpenMenu();
		Inbox.inboxMenu.SetActive(false);
		Menu.OpenInbox();
		Settle();
		Assert.False(Inbox.inboxMenu.activeSelf);
		Assert.True(Menu.smallLoading.activeSelf);
	}

	[Fact]
	public void UnreadCountsFromTheBackendLightTheInboxAndTheBank()
	{
		OpenMenu();
		Push("{\"action\":\"INCOMING_RESULTS\",\"content\":{\"inboxCount\":2,\"friendRequestCount\":0,\"transactionsCount\":1}}");
		Assert.Equal("2", Inbox.messageCountText.text);
		Assert.True(Inbox.inboxLight.activeSelf);
		Assert.Equal("1", Bank.messageCountText.text);
		Assert.True(Bank.bankLight.activeSelf);
		Push("{\"action\":\"INCOMING_RESULTS\",\"content\":{\"inboxCount\":0,\"friendRequestCount\":0,\"transactionsCount\":0}}");
		Assert.False(Inbox.inboxLight.activeSelf);
		Assert.False(Bank.bankLight.activeSelf);
	}

	[Fact]
	public void GiftSentTooSoonIsRefusedWithTheTimeToWait()
	{
		answer = (key, d) => key == "SEND_GIFT" ? "{\"error\":{\"cause\":\"ALREADY_SENT\",\"remainingTime\":5400000}}" : null;
		OpenMenu();
		InboxController inbox = Inbox;
		Row<InboxItem>(inbox.messageBase.gameObject); Row<InboxFriendItem>(inbox.sendGiftFriendCard.gameObject);
		Animator popup = Popup(Menu.sendGiftPopUp);
		Menu.OpenInbox();
		Settle();
		inbox.sendGiftContent.transform.GetChild(0).GetComponent<InboxFriendItem>().Button.onClick.Invoke();
		Settle();
		Assert.True(Sent("SEND_GIFT", "\"receiverId\":\"f1\""));
		Assert.Equal("Gift is already sent. Wait for 01 hours 30 minutes to send another gift", PopupText(Menu.sendGiftPopUp));
		Assert.Contains("PopUpCome", popup.played);
		Assert.True(NoException());
	}

	[Fact]
	public void AThrottledGiftIsSentAgainToTheSameFriend()
	{
		int tries = 0;
		answer = (key, d) => key == "SEND_GIFT" && ++tries == 1 ? "{\"error\":{\"error\":\"Throttled\"}}" : null;
		OpenMenu();
		Menu.SendGift("f1");
		EngineHost.Run(90);
		// RequestClass sends the throttled request once more, and the menu's own retry sends it again
		Assert.Equal(3, tries);
		Assert.Equal(3, sent.Count(s => s.Contains("SEND_GIFT") && s.Contains("\"receiverId\":\"f1\"")));
	}
}
