/*
 * Connects the game to Unity IAP and grants rewards for completed purchases. Awake keeps a
 * persistent instance, and Start registers the consumable product ids with the store.
 * OnInitialized stores the controller and extension provider in static fields and copies localized
 * prices into the inventory config. BuyProductID starts a purchase. The store then calls either
 * ProcessPurchase, which checks the receipt and passes valid SKUs to OnIapDone, or
 * OnPurchaseFailed, which shows a warning. OnIapDone adds diamonds or promo pack items, turns ads
 * off, records and saves the purchase, and refreshes the shop UI when GUIManager2 exists.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;
using LitJson;

public class Purchaser : MonoBehaviour, IStoreListener
{
	public const string kProductID_diamond1 = "diamond1";
	public const string kProductID_diamond2 = "diamond2";
	public const string kProductID_diamond3 = "diamond3";
	public const string kProductID_diamond4 = "diamond4";
	public const string kProductID_diamond5 = "diamond5";
	public const string kProductID_diamond6 = "diamond6";
	public const string kProductID_ud1_starter_099 = "ud1_starter_099";
	public const string kProductID_ud1_starter_499 = "ud1_starter_499";
	public const string kProductID_ud1_starter_999 = "ud1_starter_999";
	public const string kProductID_ud1_daily_cube_099 = "ud1_daily_cube_099";
	public const string kProductID_ud1_daily_cube_499 = "ud1_daily_cube_499";
	public const string kProductID_ud1_daily_cube_1999 = "ud1_daily_cube_1999";
	public const string kProductID_ud1_daily_potion_099 = "ud1_daily_potion_099";
	public const string kProductID_ud1_daily_potion_499 = "ud1_daily_potion_499";
	public const string kProductID_ud1_daily_potion_999 = "ud1_daily_potion_999";
	public const string kProductID_ud1_daily_money_099 = "ud1_daily_money_099";
	public const string kProductID_ud1_daily_money_499 = "ud1_daily_money_499";
	public const string kProductID_ud1_daily_money_999 = "ud1_daily_money_999";
	/// <summary>
	/// Same ids, in the same order, as the AddProduct calls below. LoadProductDetails builds one
	/// IAPPackage per entry in this order, so packList indexes follow this array.
	/// </summary>
	public static string[] kProductIDs = new string[] {
		kProductID_diamond1, kProductID_diamond2, kProductID_diamond3, kProductID_diamond4, kProductID_diamond5, kProductID_diamond6,
		kProductID_ud1_starter_099, kProductID_ud1_starter_499, kProductID_ud1_starter_999,
		kProductID_ud1_daily_cube_099, kProductID_ud1_daily_cube_499, kProductID_ud1_daily_cube_1999,
		kProductID_ud1_daily_potion_099, kProductID_ud1_daily_potion_499, kProductID_ud1_daily_potion_999,
		kProductID_ud1_daily_money_099, kProductID_ud1_daily_money_499, kProductID_ud1_daily_money_999
	};
	private static string kProductNameAppleSubscription =  "com.unity3d.subscription.new";
	private static string kProductNameGooglePlaySubscription =  "com.unity3d.subscription.original";

	/// <summary>
	/// Static, so they outlive scene changes and are shared by every Purchaser instance. Both stay
	/// null until OnInitialized runs.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	private static Purchaser m_Instance;
	public static Purchaser Instance { get { return m_Instance; }}

	private ProductMetadata m_ProductMetadata;
	public List<IAPPackage> packList;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// Each Awake overwrites the reference, so Instance returns the Purchaser that woke last.
		m_Instance = this;
	}

	void Start()
	{
		// The controller is static, so a Purchaser created after a successful initialization skips
		// this step.
		if (m_StoreController == null) {
			InitializePurchasing ();
		}
	}

	public void InitializePurchasing()
	{
		// Returns early once OnInitialized has stored both objects. While the first request is
		// still pending, the check is false.
		if (IsInitialized ()) {
			return;
		}

		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

		builder.AddProduct (kProductID_diamond1, ProductType.Consumable);
		builder.AddProduct (kProductID_diamond2, ProductType.Consumable);
		builder.AddProduct (kProductID_diamond3, ProductType.Consumable);
		builder.AddProduct (kProductID_diamond4, ProductType.Consumable);
		builder.AddProduct (kProductID_diamond5, ProductType.Consumable);
		builder.AddProduct (kProductID_diamond6, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_starter_099, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_starter_499, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_starter_999, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_cube_099, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_cube_499, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_cube_1999, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_potion_099, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_potion_499, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_potion_999, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_money_099, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_money_499, ProductType.Consumable);
		builder.AddProduct (kProductID_ud1_daily_money_999, ProductType.Consumable);

		// Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed on
		// this object.
		UnityPurchasing.Initialize (this, builder);
	}

	private bool IsInitialized()
	{
		// Both references are set together in OnInitialized, so either one being null means the
		// store is not ready.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyProductID(string productId)
	{
		// The store answers through ProcessPurchase or OnPurchaseFailed.
		if (IsInitialized()) {
			Product product = m_StoreController.products.WithID(productId);
			// An unknown id gives null, and a product the store marks unavailable is refused. Both
			// cases fall through to the warning below.
			if (product != null && product.availableToPurchase) {
				m_StoreController.InitiatePurchase(product);
				return;
			}
		}
		Debug.Log("BuyProductID FAIL: " + productId + " is not available.");
		PopUpWarning.instance.Show("PURCHASE FAILED", "This item is not available.");
	}

	public void RestorePurchases()
	{
		if (!IsInitialized()) {
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// A restore is only requested on Apple platforms. Restored transactions arrive through
		// ProcessPurchase, and the callback's result is only logged.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer) {
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		} else {
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	//
	// --- IStoreListener
	//
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log ("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		// Prices can be read only now, once the controller holds product metadata.
		LoadProductDetails ();
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
	{
		bool validPurchase = true;

		// Validate throws IAPSecurityException when the receipt does not check out against the
		// store data for this bundle identifier, which clears validPurchase.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try {
			var result = validator.Validate(args.purchasedProduct.receipt);

			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		}
		catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}

		if (validPurchase) {
			Debug.Log("Receipt " + args.purchasedProduct.receipt);
			string sku = args.purchasedProduct.definition.id;
			// Rewards are looked up by the product definition id, which is used as the key into
			// mergedInventoryConfig.
			OnIapDone (sku);
		}
		// Complete tells the store that the transaction is finished and need not be delivered
		// again.
		return PurchaseProcessingResult.Complete;
	}

	public static void OnIapDone(string sku)
	{
		try {

			// Any exception from here on, such as from a config lookup, lands in the catch below,
			// which only logs it. Steps not yet reached are skipped, so a failure before SaveGame
			// leaves the purchase unsaved.
			var iapConfig = ConfigManager.mergedInventoryConfig [sku];
			if (iapConfig ["storeCategory"].ToString () == "diamond") {
				int buyAmount = iapConfig ["buyAmount"].ToInt ();
				// While the ftx2 event runs, a diamond pack pays double if the save has no count
				// for this SKU or a count of 0. For example, a buyAmount of 100 grants 200. The
				// count is read before RecordIAP runs below.
				if (ConfigManager.GetEventEndDate (GameEvent.ftx2) > DateTime.Now) {
					if (!ConfigManager.DATA_GAMESAVE ["IAP"] ["packs"].ContainsKey (sku) || ConfigManager.DATA_GAMESAVE ["IAP"] ["packs"] [sku].ToInt () == 0) {
						buyAmount *= 2;
					}
				}
				ConfigManager.AddCurrency (CurrencyType.diamond, buyAmount);
				if (GUIManager2.instance != null) {
					PopUpCongratulation.instance.Show (CurrencyType.diamond.ToString (), buyAmount);
				}
			} else if (iapConfig ["storeCategory"].ToString () == "promo") {
				string group = ConfigManager.CONFIG_Equips ["promo_pack"] [sku] ["group"].ToString ();
				var promoPack = ConfigManager.DATA_GAMESAVE ["promo"] [group];
				// Packs flagged once get their SKU added to the group's exclude list. The list is
				// created if missing, and a SKU already in it is not added again.
				if (iapConfig.ContainsKey ("once") && iapConfig ["once"].ToBool ()) {  
					if (!promoPack.ContainsKey ("exclude")) {
						promoPack ["exclude"] = JsonMapper.ToObject ("[]");
					}
					if (!promoPack ["exclude"].ContainsString (sku)) {
						promoPack ["exclude"].Add (sku);
					}
				}

				// The pack content from CONFIG_Equips goes into the inventory and to the
				// congratulation popup. RefreshPromo then receives the group and SKU.
				var content = ConfigManager.CONFIG_Equips ["promo_pack"] [sku] ["content"];
				ConfigManager.AddItemsToInventory (content);
				ConfigManager.RefreshPromo (false, group, sku);
				if (GUIManager2.instance != null) {
					PopUpCongratulation.instance.Show (content, true);
				}
			}

			// Runs for every category, including SKUs that match neither branch: any completed
			// purchase turns ads off, in memory and in the save, before the game is saved.
			ConfigManager.isAdsEnabled = false;
			ConfigManager.DATA_GAMESAVE ["isAdsEnabled"] = false;
			ConfigManager.UpdateAchievement(Achievement.achievementNobodyLikesAds, -1);
			ConfigManager.RecordIAP (sku);
			ConfigManager.SaveGame ();

			// UI work runs only when GUIManager2 exists, so a purchase completed without the main
			// GUI is still granted and saved.
			if (GUIManager2.instance != null) {
				TopBar.instance.RefreshResource ();
				TopBar.instance.RefreshResource (.5f);
				TopBar.instance.RefreshResource (1);

				AudioManager.instance.OnGoldBought ();
				PopUpStore.instance.RenderContent (PopUpStore.instance.selectedCategoryIndex);
			}
		} catch (Exception e) {
			Debug.Log("IAP EXCEPTION: " + e.ToString());
		
		}

	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		// The log uses the store-specific id, while the player sees a generic warning.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		PopUpWarning.instance.Show("PURCHASE FAILED", "Something went wrong.");
	}

	public void LoadProductDetails(){
		// Rebuilt from scratch on each call, with one package per entry in kProductIDs, even when
		// the store has no such product.
		packList = new List<IAPPackage> ();
		for (var i = 0; i < kProductIDs.Length; i++) {
			var package = new IAPPackage ();
			packList.Add (package);
			package.productID = kProductIDs [i];

			string sku = package.productID;
			var product = m_StoreController.products.WithID (sku);
			if (product != null) {
				string localizedPrice = product.metadata.localizedPriceString;
				// An empty price leaves localizedPrice null and the config price unchanged.
				// Otherwise the store's price string replaces the config's price.
				if (!string.IsNullOrEmpty (localizedPrice)) {
					package.localizedPrice = localizedPrice;
					ConfigManager.mergedInventoryConfig [sku] ["price"] = localizedPrice;
				}
			}
		}
	}
}




/// <summary>
/// Serializable so Unity can store and show packList entries in the inspector.
/// </summary>
[System.Serializable]
public class IAPPackage
{
	public string productID;
	public string localizedPrice;
}
