using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 12: the store (Purchaser) sells gold packages; the backend checks each receipt and gives the gold.</summary>
public class StoreTests : MenuStageTest
{
	const string Products = "{\"scriptData\":{\"products\":[{\"product\":\"gold_5\",\"gold\":500000},{\"product\":\"gold_1\",\"gold\":25000},"
		+ "{\"product\":\"gold_3\",\"gold\":120000},{\"product\":\"gold_2\",\"gold\":60000},{\"product\":\"gold_4\",\"gold\":250000}]}}";
	const string Receipt = "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"t1\",\"Payload\":\"abc\"}";
	string verifyAnswer = "{\"scriptData\":{\"result\":{\"isValid\":true,\"oldGold\":5000,\"newGold\":30000}}}";
	Purchaser store;

	public StoreTests()
	{
		StartManagers((type, req) =>
		{
			string key = req.GetString("eventKey");
			if (key == "GET_PLAYER_INFO") return PlayerInfo;
			if (key == "GET_PRODUCT_LIST") return Products;
			if (key == "VERIFY_IN_APP_PURCHASE") return verifyAnswer;
			return "{\"scriptData\":{}}";
		});
		store = LoadMenu().GetComponent<Purchaser>();
		PopUp(store.verifyPopUp);
		PopUp(store.fbPopUp);
		PopUp(store.successPopUp);
	}

	[Fact]
	public void APurchaseTheStoreDeclinesCreditsNothing()
	{
		// the slots follow the products sorted by id
		Assert.Equal("25 K", store.prod1Gold.text);
		Assert.Equal("500 K", store.prod5Gold.text);
		Assert.True(store.prod5.interactable);

		store.Buy(0);
		Assert.True(Played(store.fbPopUp, "PopUpCome"));
		store.BuyConfirm();
		EngineHost.Run(30);

		Assert.False(store.verifyPopUp.activeSelf);
		Assert.Equal(5000, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal(0, Requests("VERIFY_IN_APP_PURCHASE"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void APaidPurchaseSendsItsReceiptAndCreditsTheGoldTheBackendGives()
	{
		UltimateController.Instance.isFacebookLoggedIn = true;
		store.Buy(1);
		Assert.Equal(PurchaseProcessingResult.Complete, StandInStore.CompletePurchase("gold_2", Receipt));
		EngineHost.Run(30);

		Assert.Equal(1, Requests("\"eventKey\":\"VERIFY_IN_APP_PURCHASE\",\"receipt\":\"{\\\"packageName\\\":null"));
		Assert.Equal(1, Requests("\"store\":\"ios\""));
		Assert.Equal(30000, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal("+ 25 K", store.goldText.text);
		Assert.Equal("30 K", store.totalGoldText.text);
		Assert.True(Played(store.successPopUp, "PopUpComeShop"));
		Assert.True(Played(store.verifyPopUp, "PopUpGo"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AReceiptTheBackendRejectsLeavesTheGoldAndSaysSo()
	{
		verifyAnswer = "{\"error\":{\"receipt\":\"INVALID\"}}";
		StandInStore.CompletePurchase("gold_2", Receipt);
		EngineHost.Run(30);

		Assert.Equal(5000, UltimateController.Instance.playerProfileClass.gold);
		Assert.StartsWith("Verification is failed", store.verifyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text);
		Assert.True(store.verifyPopUp.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable);
		Assert.False(ExceptionLogged());
	}
}
