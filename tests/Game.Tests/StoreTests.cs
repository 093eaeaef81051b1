/*
 * Tests the Purchaser store on the main menu. The constructor makes the backend accept receipts,
 * taking 800 gold to 25800, and raises one product to 25000000 gold to show the millions format
 * before opening the menu. StandInStore.CompletePurchase hands the game a purchase carrying the
 * Google Play receipt. The game must then send the receipt's inner json to VERIFY_IN_APP_PURCHASE
 * and credit only the gold the backend answers.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Job 12: the store (Purchaser) sells gold packages; the backend checks each receipt and gives the gold.</summary>
public class StoreTests : GameTest
{
	/// <summary>A Google Play receipt: its payload's "json" is itself JSON text.</summary>
	const string Receipt = """{"Store":"GooglePlay","TransactionID":"t1","Payload":"{\"json\":\"{\\\"packageName\\\":\\\"com.example.gin\\\",\\\"productId\\\":\\\"gold_2\\\",\\\"purchaseToken\\\":\\\"tok\\\"}\",\"signature\":\"s\"}"}""";

	readonly Purchaser store;

	public StoreTests()
	{
		answers["VERIFY_IN_APP_PURCHASE"] = "{'scriptData':{'result':{'isValid':true,'oldGold':800,'newGold':25800}}}";
		// The 250000 product becomes 25000000, so its slot reads 25 M.
		answers["GET_PRODUCT_LIST"] = answers["GET_PRODUCT_LIST"].Replace("'gold':250000", "'gold':25000000");
		PlayerBackend();
		store = ToMenu().GetComponent<Purchaser>();
	}

	[Fact]
	public void APurchaseTheStoreDeclinesCreditsNothing()
	{
		// the slots follow the products sorted by id
		Assert.Equal("25 K", store.prod1Gold.text);
		Assert.Equal("25 M", store.prod4Gold.text);
		Assert.Equal("500 K", store.prod5Gold.text);
		Assert.True(store.prod5.interactable);

		// Buying through the game's button first shows the fbPopUp confirmation. The purchase is
		// then declined, so no verify request goes out and the gold stays at 800.
		store.Buy(0);
		Assert.Contains("PopUpCome", store.fbPopUp.Played());
		store.BuyConfirm();
		EngineHost.Run(30);

		Assert.False(store.verifyPopUp.activeSelf);
		Assert.Equal(800, UltimateController.Instance.playerProfileClass.gold);
		Assert.Equal(0, Requests("VERIFY_IN_APP_PURCHASE"));
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void APaidGooglePlayPurchaseSendsItsPackageProductAndTokenAndCreditsTheGoldTheBackendGives()
	{
		// The receipt's Payload.json, itself JSON text, must be sent unchanged as the receipt,
		// along with store android and the product id.
		Assert.Equal(PurchaseProcessingResult.Complete, StandInStore.CompletePurchase("gold_2", Receipt));
		EngineHost.Run(30);

		Assert.Equal(1, Requests("""VERIFY_IN_APP_PURCHASE","receipt":"{\"packageName\":\"com.example.gin\",\"productId\":\"gold_2\",\"purchaseToken\":\"tok\"}"""));
		Assert.Equal(1, Requests("\"store\":\"android\",\"product\":\"gold_2\""));
		Assert.Equal(25800, UltimateController.Instance.playerProfileClass.gold);
		// The + 25 K is newGold minus oldGold (25800 - 800 = 25000), and the total of 25800 shows
		// as 25.8 K.
		Assert.Equal("+ 25 K", store.goldText.text);
		Assert.Equal("25.8 K", store.totalGoldText.text);
		Assert.Contains("PopUpComeShop", store.successPopUp.Played());
		Assert.Contains("PopUpGo", store.verifyPopUp.Played());
		Assert.False(ExceptionLogged());
	}

	[Fact]
	public void AReceiptTheBackendRejectsLeavesTheGoldAndSaysSo()
	{
		// An error answer must leave the 800 gold and write the failure on the verify pop-up.
		answers["VERIFY_IN_APP_PURCHASE"] = "{'error':{'receipt':'INVALID'}}";
		StandInStore.CompletePurchase("gold_2", Receipt);
		EngineHost.Run(30);

		Assert.Equal(800, UltimateController.Instance.playerProfileClass.gold);
		Assert.StartsWith("Verification is failed", store.verifyPopUp.PopUpText());
		Assert.False(ExceptionLogged());
	}
}
