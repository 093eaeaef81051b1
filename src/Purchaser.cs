/*
 * Runs the in-app gold shop. Start asks the game server for the product list, sorts it by product
 * id and stores it on UltimateController, then InitializePurchasing registers the first five
 * entries as consumables with Unity Purchasing. OnInitialized fills in the shop's prices and gold
 * amounts. A button calls Buy, which needs a Facebook login before it calls BuyProductID;
 * otherwise BuyConfirm later buys the id saved in _purchaseId. Unity Purchasing then calls
 * ProcessPurchase, which pulls the receipt fields and passes them to VerifyPurchase.
 * VerifyPurchase sends them to the server and shows either the success popup with new gold or a
 * failure message.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using GameSparks.Api.Requests;
using UnityEngine.SceneManagement;

public class Purchaser : MonoBehaviour, IStoreListener {

    /// <summary>
    /// Used only in VerifyPurchase, which logs a "Purchase" event with value 1 when the server
    /// verifies the receipt and 0 when it returns errors.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics;

    private IStoreController m_StoreController;  // The Unity Purchasing system
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems
    /// <summary>
    /// After sorting, price label n shows products[n-1]. The same slot mapping holds for the gold
    /// labels and buttons below.
    /// </summary>
    public Text prod1Price;
    public Text prod2Price;
    public Text prod3Price;
    public Text prod4Price;
    public Text prod5Price;

    public Text prod1Gold;
    public Text prod2Gold;
    public Text prod3Gold;
    public Text prod4Gold;
    public Text prod5Gold;

    /// <summary>
    /// These buttons are made interactable only in InitializeProds, once the store has returned
    /// localized prices.
    /// </summary>
    public Button prod1;
    public Button prod2;
    public Button prod3;
    public Button prod4;
    public Button prod5;

    /// <summary>
    /// Shown when a purchase starts. On a verification error, VerifyPurchase rewrites the text and
    /// button found under its child 1.
    /// </summary>
    public GameObject verifyPopUp;
    /// <summary>
    /// Shown by Buy instead of starting a purchase while the player is not logged in to Facebook.
    /// </summary>
    public GameObject fbPopUp;
    public GameObject successPopUp;

    /// <summary>
    /// goldText and totalGoldText are filled only by a verified purchase that carries no boost.
    /// </summary>
    public Text goldText;
    public Text totalGoldText;
    public Text xpBoostText;
    public Text jackpotBoostText;

    public Text balance;
    public Image GoldImage;

    /// <summary>
    /// The arrow methods move this content between two fixed x positions.
    /// </summary>
    public GameObject ScrollContent;
    private bool _lerp;
    private Vector3 _lerpTarget;

    /// <summary>
    /// Set by Buy and read by BuyConfirm, so a confirm that comes later still buys the product
    /// picked last.
    /// </summary>
    private string _purchaseId = string.Empty;

    private void Start()
    {
        // The server is always asked for the "android" product list, whatever the running platform
        // is.
        List<EventAttribute> eventAttributes = new List<EventAttribute>();
        EventAttribute tAttribute = new EventAttribute();
        tAttribute.key = "store";
        tAttribute.value = "android";
        eventAttributes.Add(tAttribute);

        // Only a response without errors goes on to InitializePurchasing, so a failed list request
        // leaves the shop uninitialized.
        RequestClass.GSRequest("GET_PRODUCT_LIST", eventAttributes, (response) =>
        {
            if (!response.HasErrors)
            {
                string jsonData = response.ScriptData.JSON;
                // This shared list is indexed by position in InitializeProds,
                // InitializePurchasing, Buy and ProcessPurchase, and each of those needs at least
                // five entries.
                UltimateController.Instance.productList = FSerializer.FromJson<Products>(jsonData);

                // Sorting fixes which product each slot shows. For example, ids "b", "a" and "c"
                // arrive in any order but always become a, b, c, so button 1 maps to "a".
                UltimateController.Instance.productList.products.Sort((p1, p2) => p1.product.CompareTo(p2.product));

                // Initialization has to wait for this callback, because the builder needs the
                // product ids from the list.
                InitializePurchasing();
            }
        });
    }

    private void InitializeProds()
    {
        // Only the scene with build index 2 holds the shop labels, so every other scene skips the
        // UI fill.
        if (SceneManager.GetActiveScene().buildIndex != 2)
        {
            return;
        }

        InsertGold(prod1Gold, UltimateController.Instance.productList.products[0].gold);
        // The localized price comes from the store's metadata for that id, not from the server
        // list.
        prod1Price.text = m_StoreController.products.WithID(UltimateController.Instance.productList.products[0].product).metadata.localizedPriceString;
        prod1.interactable = true;

        InsertGold(prod2Gold, UltimateController.Instance.productList.products[1].gold);
        prod2Price.text = m_StoreController.products.WithID(UltimateController.Instance.productList.products[1].product).metadata.localizedPriceString;
        prod2.interactable = true;

        InsertGold(prod3Gold, UltimateController.Instance.productList.products[2].gold);
        prod3Price.text = m_StoreController.products.WithID(UltimateController.Instance.productList.products[2].product).metadata.localizedPriceString;
        prod3.interactable = true;

        InsertGold(prod4Gold, UltimateController.Instance.productList.products[3].gold);
        prod4Price.text = m_StoreController.products.WithID(UltimateController.Instance.productList.products[3].product).metadata.localizedPriceString;
        prod4.interactable = true;

        InsertGold(prod5Gold, UltimateController.Instance.productList.products[4].gold);
        prod5Price.text = m_StoreController.products.WithID(UltimateController.Instance.productList.products[4].product).metadata.localizedPriceString;
        prod5.interactable = true;

        Debug.Log("InitializeProds");
    }

    /// <summary>
    /// Called from Start. If the store references are already set, this only refreshes the labels
    /// and does not initialize a second time.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            InitializeProds();
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(UltimateController.Instance.productList.products[0].product, ProductType.Consumable);

        builder.AddProduct(UltimateController.Instance.productList.products[1].product, ProductType.Consumable);

        builder.AddProduct(UltimateController.Instance.productList.products[2].product, ProductType.Consumable);

        builder.AddProduct(UltimateController.Instance.productList.products[3].product, ProductType.Consumable);

        builder.AddProduct(UltimateController.Instance.productList.products[4].product, ProductType.Consumable);

        // Initialization is asynchronous. Unity Purchasing answers through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);

        Debug.Log("INIT PURCHASE");
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// index is the slot number 0 to 4, matching the sorted product list.
    /// </summary>
    public void Buy(int index)
    {
        _purchaseId = UltimateController.Instance.productList.products[index].product;

        if (UltimateController.Instance.isFacebookLoggedIn)
        {
            // A purchase starts only for a player already logged in to Facebook.
            BuyProductID(_purchaseId);
        }
        else
        {
            fbPopUp.SetActive(true);
            // BuyConfirm can later complete the purchase using the id stored above.
            fbPopUp.GetComponent<Animator>().Play("PopUpCome");
        }
    }

    public void BuyConfirm()
    {
        BuyProductID(_purchaseId);
    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing
            // system's products collection.

            verifyPopUp.SetActive(true);
            // The verify popup appears once Purchasing is initialized, even if the product lookup
            // below then fails.
            verifyPopUp.GetComponent<Animator>().Play("PopUpCome");
            // The popup's image is loaded from the Resources path "Shop/" plus the product id, so
            // each product needs a sprite with that name.
            GoldImage.sprite = (Sprite)Resources.Load("Shop/" + productId, typeof(Sprite));

            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect an answer from the user when the 
                // transaction completes.                
                m_StoreController.InitiatePurchase(product);
                // NoPause is set only when a purchase has really been started.
                UltimateController.Instance.NoPause = true;
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // 
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Runs after the references are set, so the store product lookups in InitializeProds can
        // succeed.
        InitializeProds();

        Debug.Log("OnInitialized: PASS 2");
    }


    /// <summary>
    /// Only logs. Nothing here retries, so the buttons stay disabled.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason: " + error);
    }

    /// <summary>
    /// Serialized to JSON and sent as the "receipt" attribute. Its fields stay null except on
    /// Android.
    /// </summary>
    [System.Serializable]
    public class ServerReceipt
    {
        public string packageName = null;
        public string productId = null;
        public string purchaseToken = null;
    }

    /// <summary>
    /// Shape of the server's verify script data. Only result.boost, oldGold and newGold are read.
    /// </summary>
    [System.Serializable]
    public class ReceiptResponse
    {
        public ReceiptResult result;
        public ReceiptBody responseBody;
    }

    [System.Serializable]
    public class ReceiptResult
    {
        public string store;
        public string product;
        public int status;
        public bool isValid;
        public bool hasError;
        public long oldGold;
        public long newGold;
        /// <summary>
        /// When this is non-null, VerifyPurchase leaves the gold labels and the profile gold
        /// unchanged.
        /// </summary>
        public ReceiptBoost boost;
    }

    [System.Serializable]
    public class ReceiptBody
    {
        public ReceiptError error;
    }

    [System.Serializable]
    public class ReceiptBoost
    {
        public string boostId;
        public int jackpotMultiplier;
        public int xpMultiplier;
        public int usage;
        public long price;
    }

    [System.Serializable]
    public class ReceiptError
    {
        public string message;
        public int code;
        public ReceiptError2[] errors;
    }

    [System.Serializable]
    public class ReceiptError2
    {
        public string domain;
        public string reason;
        public string location;
        public string locationType;
        public string message;
    }

    /// <summary>
    /// The purchased id is matched, with an ordinal comparison, against the five sorted ids to find
    /// the slot whose promo code goes to the server.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        int index = 0;
        bool doResult = false;
        if (string.Equals(args.purchasedProduct.definition.id, UltimateController.Instance.productList.products[0].product, System.StringComparison.Ordinal))
        {
            index = 0;
            doResult = true;
        }
        else if (string.Equals(args.purchasedProduct.definition.id, UltimateController.Instance.productList.products[1].product, System.StringComparison.Ordinal))
        {
            index = 1;
            doResult = true;
        }
        else if (string.Equals(args.purchasedProduct.definition.id, UltimateController.Instance.productList.products[2].product, System.StringComparison.Ordinal))
        {
            index = 2;
            doResult = true;
        }
        else if (string.Equals(args.purchasedProduct.definition.id, UltimateController.Instance.productList.products[3].product, System.StringComparison.Ordinal))
        {
            index = 3;
            doResult = true;
        }
        else if (string.Equals(args.purchasedProduct.definition.id, UltimateController.Instance.productList.products[4].product, System.StringComparison.Ordinal))
        {
            index = 4;
            doResult = true;
        }

        if (doResult)
        {
            // The unified receipt is JSON with "Store" and "Payload" keys.
            Dictionary<string, object> purchaseData = (Dictionary<string, object>)MiniJson.JsonDecode(args.purchasedProduct.receipt);

            if (purchaseData != null)
            {
                ServerReceipt receipt = new ServerReceipt();
                // Sandbox is always sent as 0.
                int isSandbox = (0);
                // productId keeps the value "android", and the receipt fields stay null, unless
                // the platform is Android.
                string productId = "android";
                string store = "android";
                string promo = UltimateController.Instance.productList.products[index].promo;
                string storeName = (string)purchaseData["Store"];
                string payload = (string)purchaseData["Payload"];

                // Any store name other than "GooglePlay" is reported to the server as "ios".
                if (storeName == "GooglePlay")
                {
                    store = "android";
                }
                else
                {
                    store = "ios";
                }

                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Google Play, Payload is JSON whose "json" field is itself a JSON string,
                    // so it is decoded a second time to reach packageName, productId and
                    // purchaseToken.
                    Dictionary<string, object> gpDetails = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                    string jsonData = (string)gpDetails["json"];

                    Dictionary<string, object> gpDetails2 = (Dictionary<string, object>)MiniJson.JsonDecode(jsonData);
                    string packageName = (string)gpDetails2["packageName"];
                    productId = (string)gpDetails2["productId"];
                    string purchaseToken = (string)gpDetails2["purchaseToken"];

                    receipt.packageName = packageName;
                    receipt.productId = productId;
                    receipt.purchaseToken = purchaseToken;
                }
                // Verification answers asynchronously, and the method returns Complete below
                // before the server replies.
                VerifyPurchase(receipt, isSandbox, store, productId, promo);
            }
        }
        else
        {
            // An unmatched id is only logged, and the purchase is still reported as Complete.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        // Hides the verify popup so the shop can be used again after a cancelled or failed
        // purchase.
        OkButton();
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// The five attributes become a "VERIFY_IN_APP_PURCHASE" event. Sandbox is set through
    /// valueLong, because RequestClass sends valueLong whenever value is null.
    /// </summary>
    private void VerifyPurchase(ServerReceipt receipt, int sandbox, string store, string productId, string promo)
    {
        List<EventAttribute> eventAttributes = new List<EventAttribute>();
        EventAttribute keyAttribute = new EventAttribute();
        keyAttribute.key = "receipt";
        keyAttribute.value = FSerializer.ToJson<ServerReceipt>(receipt);
        eventAttributes.Add(keyAttribute);

        keyAttribute = new EventAttribute();
        keyAttribute.key = "sandbox";
        keyAttribute.valueLong = sandbox;
        eventAttributes.Add(keyAttribute);

        keyAttribute = new EventAttribute();
        keyAttribute.key = "store";
        keyAttribute.value = store;
        eventAttributes.Add(keyAttribute);

        keyAttribute = new EventAttribute();
        keyAttribute.key = "product";
        keyAttribute.value = productId;
        eventAttributes.Add(keyAttribute);

        keyAttribute = new EventAttribute();
        keyAttribute.key = "promo";
        keyAttribute.value = promo;
        eventAttributes.Add(keyAttribute);

        RequestClass.GSRequest("VERIFY_IN_APP_PURCHASE", eventAttributes, (response) =>
        {
            if (response.HasErrors)
            {
                string jsonData = response.Errors.JSON;
                Debug.Log("VerifyPurchase err: " + jsonData);
                // The message goes into child 2 of child 1. Child 3 is then enabled as a button,
                // and its child 0 replaces child 1.
                verifyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text = "Verification is failed but do not worry. We are currently investigating the problem.\n";
                verifyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text += "Your gold will be delivered to your account as soon as possible.\n";
                verifyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text += "In the mean time you can continue playing and\n";
                verifyPopUp.transform.GetChild(1).GetChild(2).GetComponent<Text>().text += "contact us from support@gamestudio.example";
                verifyPopUp.transform.GetChild(1).GetChild(3).GetComponent<Button>().interactable = true;
                verifyPopUp.transform.GetChild(1).GetChild(3).GetChild(1).gameObject.SetActive(false);
                verifyPopUp.transform.GetChild(1).GetChild(3).GetChild(0).gameObject.SetActive(true);

                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Purchase")
                .SetEventAction("InAp")
                .SetEventLabel(productId)
                .SetEventValue(0));
            }
            else
            {
                string jsonData = response.ScriptData.JSON;
                Debug.Log("VerifyPurchase resp has come");
                ReceiptResponse respJson = FSerializer.FromJson<ReceiptResponse>(jsonData);
                successPopUp.SetActive(true);
                successPopUp.GetComponent<Animator>().Play("PopUpComeShop");
                // With a boost, the profile gold is not updated, but the balance below is still
                // redrawn from the profile.
                if (respJson.result.boost == null)
                {
                    // For example, oldGold 1,000 and newGold 26,000 give a difference of 25,000,
                    // which is shown as "+ 25 K".
                    InsertGold(goldText, (respJson.result.newGold - respJson.result.oldGold));
                    goldText.text = "+ " + goldText.text;

                    InsertGold(totalGoldText, respJson.result.newGold);

                    UltimateController.Instance.playerProfileClass.gold = respJson.result.newGold;
                }
                // This uses the separate Utilities helper, which takes the label's GameObject.
                Utilities.InsertGold(balance.gameObject, UltimateController.Instance.playerProfileClass.gold);
                verifyPopUp.GetComponent<Animator>().Play("PopUpGo");

                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Purchase")
                .SetEventAction("InAp")
                .SetEventLabel(productId)
                .SetEventValue(1));

                // Leaderboards are refreshed only when a "Controller" object carries a
                // MainMenuController.
                MainMenuController mmc = GameObject.Find("Controller").GetComponent<MainMenuController>();
                if (mmc != null)
                {
                    mmc.UpdateLeaderboards();
                    // A flag value of 1 becomes 2 after a verified purchase. Other values are left
                    // as they are.
                    if (mmc.openUnlockRoomAfterPurchase == 1)
                    {
                        mmc.openUnlockRoomAfterPurchase = 2;
                    }
                }
            }
        });
    }

    public void OkButton()
    {
        verifyPopUp.SetActive(false);
    }

    /// <summary>
    /// A successful login only sets the login flags. The purchase is not restarted here.
    /// </summary>
    public void FBLogin()
    {
        FBHelper.Instance.FacebookLogin(OnFacebookLogin);
    }

    void OnFacebookLogin(bool success)
    {
        if (success)
        {
            UltimateController.Instance.isFacebookLoggedIn = true;
            UltimateController.Instance.isFacebookLogBefore = true;
        }
    }

    public void LeftArrow()
    {
        // Jumps straight to x 0, keeping y and z, with no animation.
        _lerpTarget = new Vector3(0f, ScrollContent.transform.localPosition.y, ScrollContent.transform.localPosition.z);
        ScrollContent.transform.localPosition = _lerpTarget;
    }

    public void RightArrow()
    {
        // Jumps straight to x -713, the other fixed page position, keeping y and z.
        _lerpTarget = new Vector3(-713f, ScrollContent.transform.localPosition.y, ScrollContent.transform.localPosition.z);
        ScrollContent.transform.localPosition = _lerpTarget;
    }

    private void Update()
    {

    }

    /// <summary>
    /// Formats gold with a suffix. Examples: 2,500,000,000,000 → "2.5 T", 2,500,000,000 → "2.5 B",
    /// 25,000,000 → "25 M", 1,500 → "1.5 K", 999 → "999". A long argument becomes a float, which holds
    /// integers exactly only up to 16,777,216.
    /// </summary>
    void InsertGold(Text label, float goldAmount)
    {
        // A null label or label text leaves the label unchanged.
        if (label == null || label.text == null)
        {
            return;
        }
        if (goldAmount >= 1000000000000f)
        {
            // The trillion case keeps up to three decimals and the others keep two. For example,
            // 1,234,567 divided by 1,000,000 is shown as "1.23 M".
            label.text = (goldAmount / 1000000000000f).ToString("##.###") + " T";
        }
        else if (goldAmount >= 1000000000f)
        {
            label.text = (goldAmount / 1000000000f).ToString("##.##") + " B";
        }
        else if (goldAmount >= 1000000f)
        {
            label.text = (goldAmount / 1000000f).ToString("##.##") + " M";
        }
        else if (goldAmount >= 1000f)
        {
            label.text = (goldAmount / 1000f).ToString("##.##") + " K";
        }
        else
        {
            label.text = goldAmount.ToString();
        }
    }
}
