/*
 * Keeps the player's coins, best score, top floor, booster upgrade levels and two purchase flags
 * in memory and copies them to PlayerPrefs through Serialize, which most state-changing methods
 * call before refreshing the top menu through the scene's UIController. Awake reloads everything
 * with Deserialize, so both Engine.inst.playerDataManager and a "UIController" object must exist
 * by then. The class is also the Unity IAP listener: Start registers the coin packs as consumables
 * and the two fixed ids as non-consumables. Buy calls queue a callback per product id, and
 * ProcessPurchase or OnPurchaseFailed runs and clears that queue once the store answers.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Serialization;

using System.Collections;
using System.Collections.Generic;

public class PlayerDataManager : MonoBehaviour, IStoreListener
{
	#region IAP ids
	/// <summary>
	/// Each id is registered with the store in InitializePurchasing; removeAdsProductId doubles as
	/// the PlayerPrefs key for its bought flag.
	/// </summary>
	public const string doubleCoinsProductId = "doublecoins";
	public const string removeAdsProductId = "remove_ads";
	#endregion

	/// <summary>
	/// Result handed to purchase callbacks: Success comes only from ProcessPurchase and
	/// PurchaseFailed only from OnPurchaseFailed. The other two are reported at once by
	/// BuyProductWithID or BuyCoinsProductWithId.
	/// </summary>
	public enum PurchaseStatus
	{
		Success,
		PurchaseSystemNotInitialized,
		ProductNotAvailable,
		PurchaseFailed,
	}

	public PlayerInfo playerInfo = null;

	/// <summary>
	/// Besides Serialize, the highscore and topFloor setters write their PlayerPrefs key at once.
	/// Code that assigns _highscore or _topFloor directly, as ClearUserPrefs does, relies on a
	/// later Serialize.
	/// </summary>
	[HideInInspector]
	public int coins = 0;
	[HideInInspector]
	int _highscore = 0;
	[HideInInspector]
	int _topFloor = 0;
	/// <summary>
	/// The bought flags change only in Deserialize, ProcessPurchase and ClearUserPrefs; the cost
	/// strings stay empty until OnInitialized fills them with store prices.
	/// </summary>
	bool _hasDoubleCoins = false;
	string _doubleCoinsCost = string.Empty;
	bool _removeAdsProductBought = false;
	string _removeAdsProductCost = string.Empty;

	/// <summary>
	/// Pending callbacks per product id. Several purchases of one id append to the same list, and
	/// every callback fires once, because the list is emptied after notification.
	/// </summary>
	Dictionary<string, List<UnityAction<PurchaseStatus>>> _purchaseHandlers = new Dictionary<string, List<UnityAction<PurchaseStatus>>>();

    /// <summary>
    /// The booster name is part of its PlayerPrefs key ("booster_upgrade_" + name), so renaming it
    /// makes a saved level read back as 0.
    /// </summary>
    public TimeLimitedBooster shieldBooster = new TimeLimitedBooster("shield", new int[] {35, 100, 300, 600, 1200, 2400}, new float[]{ 3.5f, 4, 4.5f, 5, 5.5f, 6, 7});
	public TimeLimitedBooster scoreMultiplierBooster = new TimeLimitedBooster("score_multiplier", new int[] {40, 125, 450, 900, 1800, 3600}, new float[]{ 3.5f, 4, 4.5f, 5, 5.5f, 6, 7});
	public TimeLimitedBooster rocketBooster = new TimeLimitedBooster("rocket", new int[] {50, 150, 500, 1000, 2000, 4000}, new float[]{ 0.5f, 0.8f, 1.1f, 1.5f, 1.8f, 2.2f, 2.5f});
	public TimeLimitedBooster bootsBooster = new TimeLimitedBooster("boots", new int[] {25, 75, 225, 450, 900, 1800}, new float[]{ 3.5f, 4, 4.5f, 5, 5.5f, 6, 7});
	public Booster additionalLivesBooster = new Booster("additional_lives", new int[] {100, 125, 150, 175, 200});
	/// <summary>
	/// This class leaves this null, so the boosters property builds a new five-element array on
	/// each read.
	/// </summary>
	Booster[] _boosters = null;
	
	// id - product object
	public Dictionary<string, CoinsProduct> coinsProducts = new Dictionary<string, CoinsProduct>()
	{
		{ "handfulofcoins", new CoinsProduct("handfulofcoins", "Handful of Coins", 400) },
		{ "stack", new CoinsProduct("stack", "Stack of Coins", 2500) },
		{ "mountain", new CoinsProduct("mountain", "Mountain of Coins", 12000) },
		{ "sack", new CoinsProduct("sack", "Sack of Coins", 35000) },
		{ "chest", new CoinsProduct("chest", "Chest of Coins", 90000) },
	};

	public int highscore
	{
		get { return _highscore; }
		set
		{
			_highscore = value;
			PlayerPrefs.SetInt("highscore", _highscore);
		}
	}

	public int topFloor
	{
		get { return _topFloor; }
		set
		{
			_topFloor = value;
			PlayerPrefs.SetInt("top_floor", _topFloor);
		}
	}

	public bool hasDoubleCoins
	{
		get { return _hasDoubleCoins; }
	}

	public string doubleCoinsCost
	{
		get { return _doubleCoinsCost; }
	}

	public bool removeAdsProductBought
	{
		get { return _removeAdsProductBought; }
	}

	public string removeAdsProductCost
	{
		get { return _removeAdsProductCost; }
	}

	public Booster[] boosters
	{
		// Order is shield, score multiplier, rocket, boots, additional lives; Serialize,
		// Deserialize and ClearUserPrefs walk it in this order.
		get { return _boosters ?? new Booster[] { shieldBooster, scoreMultiplierBooster, rocketBooster, bootsBooster, additionalLivesBooster}; }
	}

	public int currentAdditionalLives
	{
		// The upgrade level of additionalLivesBooster is used directly as the number of extra
		// lives.
		get { return additionalLivesBooster.upgradeIndex; }
	}

	public void resetAdditionalLives()
	{
		// Persists only when there is something to reset, so a level already at 0 costs no
		// PlayerPrefs write.
		if (additionalLivesBooster.upgradeIndex > 0)
		{
			additionalLivesBooster.upgradeIndex = 0;
			Serialize();
		}
	}

	#region boostrs upgrade event
	/// <summary>
	/// Fired after every successful booster upgrade so listeners can redraw booster UI.
	/// </summary>
	[System.Serializable] public class BoosterUpgradedEvent : UnityEvent {}
	[SerializeField]
	[FormerlySerializedAs("onBoosterUpgraded")]
	private BoosterUpgradedEvent m_onBoosterUpgraded = new BoosterUpgradedEvent();
	
	public BoosterUpgradedEvent onBoosterUpgraded
	{
		get { return m_onBoosterUpgraded; }
		set { m_onBoosterUpgraded = value; }
	}
	#endregion

	public void UpgradeShield()
	{
		UpgradeBooster(shieldBooster);
	}

	public void UpgradeScoreMultiplier()
	{
		UpgradeBooster(scoreMultiplierBooster);
	}

	public void UpgradeRocket()
	{
		UpgradeBooster(rocketBooster);
	}

	public void UpgradeBoots()
	{
		UpgradeBooster(bootsBooster);
	}

	/// <summary>
	/// Returns false for a null booster, a maxed booster or too few coins. For example, with 100
	/// coins and a boosterCost of 35, coins drop to 65 and upgradeIndex rises by one. The event,
	/// menu refresh and analytics run only on success, but any non-null booster is serialized.
	/// </summary>
	public bool UpgradeBooster(Booster booster)
	{
		bool success = false; 
		if(booster != null)
		{
			// Coins are read through Engine.inst.playerDataManager while the deduction below
			// changes this instance's field.
			if(booster.canUpgrade && booster.boosterCost <= Engine.inst.playerDataManager.coins)
			{
				coins -= booster.boosterCost;
				booster.upgradeIndex += 1;
				Serialize();
				
				m_onBoosterUpgraded.Invoke();
	            GameObject.Find ("UIController").GetComponent<UIController> ().UpdateTopMenu ();
				success = true;
				GoogleAnalyticsV3.getInstance().LogEvent("Boosters", "Upgrade", booster.name, booster.upgradeIndex);
			}
			
			Serialize();
		}
		
		return success; 
	}

    void Awake()
    {
		// Loads saved progress before other components' Start methods read it.
		Deserialize();
    }

    public void Serialize()
    {
		PlayerPrefs.SetInt("coins", coins);
		PlayerPrefs.SetInt("double_coins", _hasDoubleCoins ? 1 : 0);
		PlayerPrefs.SetInt(removeAdsProductId, _removeAdsProductBought ? 1 : 0);

		// Booster levels are written under one key per booster name.
		foreach(var b in Engine.inst.playerDataManager.boosters)
		{
			PlayerPrefs.SetInt("booster_upgrade_" + b.name, b.upgradeIndex);
		}

		PlayerPrefs.SetInt("highscore", _highscore);
		PlayerPrefs.SetInt("top_floor", _topFloor);
    }

	public void Deserialize()
	{
		// A saved "muted" value of 1 silences all audio; a missing key reads as 0 and leaves
		// volume at 1.
		AudioListener.volume = PlayerPrefs.GetInt("muted") == 1 ? 0 : 1;

		// Only coins gets a non-zero default when the key is missing (Consts.defaultCoinsCount).
		// Booster levels, flags, highscore and top floor fall back to 0.
		coins = 	PlayerPrefs.HasKey("coins") ? PlayerPrefs.GetInt("coins") : Consts.defaultCoinsCount;
		foreach(var b in Engine.inst.playerDataManager.boosters)
		{
			b.upgradeIndex = PlayerPrefs.GetInt("booster_upgrade_" + b.name);
		}
		_hasDoubleCoins = PlayerPrefs.GetInt("double_coins") != 0;
		_removeAdsProductBought = PlayerPrefs.GetInt(removeAdsProductId) != 0;		
		_highscore = PlayerPrefs.GetInt("highscore");
		_topFloor = PlayerPrefs.GetInt("top_floor");

		GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu ();
	}
	
	/// <summary>
	/// The coins parameter hides the field, so the field is reached as this.coins. Score and floor
	/// are kept only when strictly higher: a score of 120 against a highscore of 150 leaves 150.
	/// Earned coins are always added.
	/// </summary>
	public void EndGame(int score, int coins, int top_floor)
	{
		if(score > highscore)
		{
			highscore = score;
		}
		
		if(top_floor > topFloor)
		{
			topFloor = top_floor;
		}

		this.coins += coins;
		Serialize();

		GoogleAnalyticsV3.getInstance().LogEvent("Level", "GotPrize", "score", score);
		GoogleAnalyticsV3.getInstance().LogEvent("Level", "GotPrize", "coins", coins);

		GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu();
	}
	
	/// <summary>
	/// Adds the amount exactly as passed; no multiplication happens here.
	/// </summary>
	public void AddDoubledCoins(int coins)
	{
		this.coins += coins;
		Serialize();
		
		GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu();
	}
	
	public void AddCoinsForRewardedVideo()
	{
		coins += Consts.rewardedVideoCoinsCount;
		Serialize();

		GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu();
	}
	
	/// <summary>
	/// Resets in-memory progress and purchase flags, then Serialize writes the zeros back. It also
	/// deletes skin ownership and tutorial keys, which needs the scene's "Tower" object and its
	/// player.
	/// </summary>
	public void ClearUserPrefs()
	{
		coins = 0;
		
		foreach(var b in Engine.inst.playerDataManager.boosters)
		{
			b.upgradeIndex = 0;
		}
		
		_hasDoubleCoins = false;
		_removeAdsProductBought = false;
		_highscore = 0;
		_topFloor = 0;
		
		PlayerPrefs.DeleteKey("current_skin");
		
		var skins_info = GameObject.Find ("Tower").GetComponent<Tower>().player.skinsInfo;
		foreach(var s in skins_info)
		{
			PlayerPrefs.DeleteKey("bought_skin_" + s.name);
			// Skins that cost 0 remain owned after the reset.
			s.bought = s.cost == 0;
		}
		
		PlayerPrefs.DeleteKey("tappingTutorialTimes");
		PlayerPrefs.DeleteKey("swipeSideTutorialTimes");
		PlayerPrefs.DeleteKey("swipeUpTutorialTimes");

		PlayerPrefs.DeleteKey("TutorialTaptoGoShown");
		PlayerPrefs.DeleteKey("TutorialJumpOverShown");
		PlayerPrefs.DeleteKey("TutorialSwipeToKillShown");
		PlayerPrefs.DeleteKey("TutorialWatchOutChaserShown");
		
		Serialize();
		
		GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu();
	}

	/// <summary>
	/// Affordable when coins equal the cost exactly; on failure nothing changes and false is
	/// returned.
	/// </summary>
	public bool BuySkin (SkinInfo skin_info)
    {
        if (coins >= skin_info.cost)
        {
            coins -= skin_info.cost;
            skin_info.bought = true;
            Serialize();
            // The skin flag is written after Serialize, so both coins and ownership end up in
            // PlayerPrefs.
            PlayerPrefs.SetInt("bought_skin_" + skin_info.name, 1);
            GameObject.Find("UIController").GetComponent<UIController>().UpdateTopMenu();
            return true;
        }
        else return false;
    }

	/// <summary>
	/// Saves the pack's buyCount under "product_count_&lt;id&gt;" before starting the store
	/// purchase, and ProcessPurchase reads it back later. An unknown id reports ProductNotAvailable
	/// synchronously without contacting the store.
	/// </summary>
	public void BuyCoinsProductWithId(string coins_product_id, UnityAction<PurchaseStatus> complete_action_)
	{
		CoinsProduct product = null;
		if(coinsProducts.TryGetValue(coins_product_id, out product))
		{
			// count of coins to buy
			int buy_count = product.buyCount;

			PlayerPrefs.SetInt("product_count_" + coins_product_id, buy_count);
			BuyProductWithID(coins_product_id, complete_action_);
		}
		else
		{
			if (complete_action_ != null)
				complete_action_.Invoke ( PurchaseStatus.ProductNotAvailable);
		}
	}
	
	public void BuyDoubleCoins(UnityAction<PurchaseStatus> complete_action_)
	{
		BuyProductWithID(doubleCoinsProductId, complete_action_);
    }
    
	public void BuyRemoveAds(UnityAction<PurchaseStatus> complete_action_)
	{
		BuyProductWithID(removeAdsProductId, complete_action_);
    }

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public CoinsProduct GetCoinsProductById(string coins_product_id)
	{
		CoinsProduct product = null;
		coinsProducts.TryGetValue(coins_product_id, out product);
		return product;
	}
    
	/// <summary>
	/// Runs the queued callbacks in the order they were added, then empties the list. An id with no
	/// entry is ignored.
	/// </summary>
	void NotifyPurchaseHandlersForProduct(string product_id, PurchaseStatus status)
	{
		List<UnityAction<PurchaseStatus>> handlers = null;
		if(_purchaseHandlers.TryGetValue(product_id, out handlers))
		{
			foreach(var handler in handlers)
			{
				handler(status);
			}
			
			handlers.Clear();
		}
	}

	// Storefront-specific IAP code. Please refer to the IAP User Guide for details.
	
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	/// <summary>
	/// Static, so the store connection outlives this component, and a later instance's Start skips
	/// reinitialising.
	/// </summary>
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    #region Initialization
    void Start()
	{
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
	}

	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}
		
		//===============Initial products=====================
		
		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		// Add a product for each coins products
		foreach(var product_info in coinsProducts)
		{
			// Coin packs are consumable, so they can be bought again and again.
			builder.AddProduct(product_info.Value.id, ProductType.Consumable);
		}
		
		// Add products to be able to purchase by real money
		builder.AddProduct(doubleCoinsProductId, ProductType.NonConsumable);
		builder.AddProduct(removeAdsProductId, ProductType.NonConsumable);

		// Asynchronous; the result arrives through OnInitialized or OnInitializeFailed on this
		// object.
		UnityPurchasing.Initialize(this, builder);
	}
	
	
	private bool IsInitialized()
	{
		// Both references are set together in OnInitialized, so either being null means the store
		// is not ready.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	#endregion
    
	#region Purchase
	/// <summary>
	/// Has three outcomes: purchase started, product missing or unavailable, or store not
	/// initialised. The callback is queued only in the first case, and the other two invoke it at
	/// once.
	/// </summary>
	void BuyProductWithID(string productId, UnityAction<PurchaseStatus> complete_action_)
	{
		Debug.Log ("BuyProductWithID");
		
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier the store's identifier 
			Product product = m_StoreController.products.WithID(productId);
			
			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				if (complete_action_ != null)
				{
					// Add handler for complete reaction
					List<UnityAction<PurchaseStatus>> handlers_list = null;
					if(!_purchaseHandlers.TryGetValue(productId, out handlers_list))
					{
						// If handlers for this product are NULL, that create new handlers list
						_purchaseHandlers[productId] = handlers_list = new List<UnityAction<PurchaseStatus>>();
					}
					
					handlers_list.Add(complete_action_);
				}
				
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				
				if (complete_action_ != null)
					complete_action_.Invoke ( PurchaseStatus.ProductNotAvailable );
			}
		}
		// Otherwise ...
		else
		{
			// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
			// retrying initiailization.
			Debug.Log("BuyProductID FAIL. Not initialized.");
			
			if (complete_action_ != null)
				complete_action_.Invoke ( PurchaseStatus.PurchaseSystemNotInitialized );
		}
	}
	#endregion
	
	#region Restore
	/// <summary>
	/// When the store is not initialised it returns without calling onCompleteHandler. On non-Apple
	/// platforms the handler receives false.
	/// </summary>
	public void RestorePurchases(System.Action<bool> onCompleteHandler)
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");

			return;
		}
		
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");
			
			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			
			// While set, ProcessPurchase still grants restored items but skips the "BuyProduct"
			// analytics event; the callback clears it.
			_restoringPurchases = true;

			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				
				_restoringPurchases = false;

				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				
				if(onCompleteHandler != null)
				{
					onCompleteHandler(result);
				}
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

			if(onCompleteHandler != null)
			{
				onCompleteHandler(false);
			}
		}
	}
	#endregion

	#region IStoreListener
	// OnInitialized called by Unity Purchasing
	// when initialization is successful.
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");
		
		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		//========Coins products========

		// Populate the dictionary product cost variables
		foreach(var product_info in coinsProducts)
		{
			// Copies each pack's localized store price into its CoinsProduct.cost for display.
			var product = m_StoreController.products.WithID(product_info.Value.id);
			(product_info.Value as CoinsProduct).cost = product.metadata.localizedPriceString;
		}

		//======Double coins product=====

		var p = m_StoreController.products.WithID(doubleCoinsProductId);
		// Price strings for the two fixed products come from the same store metadata.
		_doubleCoinsCost = p.metadata.localizedPriceString;

		//=====Remove ads product =========

		var p1 = m_StoreController.products.WithID(removeAdsProductId);
		_removeAdsProductCost = p1.metadata.localizedPriceString;
	}
	
	// OnInitializeFailed called when Unity IAP encounters an unrecoverable initialization error.
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Strips the fixed store prefix with an ordinal match: "&lt;prefix&gt;stack" becomes "stack".
	/// The two constant ids lack the prefix and pass through unchanged.
	/// </summary>
	static string AnalyticsProductName(string product_id)
	{
		const string store_prefix = "com.calvatia.stockr_hops.";
		return product_id.StartsWith(store_prefix, System.StringComparison.Ordinal) ? product_id.Substring(store_prefix.Length) : product_id;
	}
	
	// ProcessPurchase is called whenever a purchase completes. 
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Hides the loading panel before anything else, whichever product arrived.
		GameObject.Find ("UIController").GetComponent<UIController> ().HideLoadingPanel ();
		
		Debug.Log (string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

		CoinsProduct product_ = null;

		//===========Coins products===========
		if(coinsProducts.TryGetValue(args.purchasedProduct.definition.id, out product_))
		{
			// Reads the count saved by BuyCoinsProductWithId, or 0 if none was saved. If the
			// pack's count is higher, that count is used and a special-product event is logged. So
			// with nothing saved and a count of 400, 400 coins are added.
			int product_count = PlayerPrefs.GetInt("product_count_" + product_.id);
			
			// Max count of coins for product
			if(product_.count > product_count)
			{
				product_count = product_.count;
				GoogleAnalyticsV3.getInstance().LogEvent("Purchases", "BuySpecialProduct", AnalyticsProductName(product_.id), 1);
			}

			// add product
			coins += product_count;
			
			Serialize();
			
			GameObject.Find ("UIController").GetComponent<UIController>().UpdateTopMenu();
			
			// Restored transactions are not logged as new sales.
			if(!_restoringPurchases)
			{
				GoogleAnalyticsV3.getInstance().LogEvent("Purchases", "BuyProduct", AnalyticsProductName(product_.id), 1);
			}
			
			// Notify
			NotifyPurchaseHandlersForProduct(product_.id, PurchaseStatus.Success);
		}
		else if(args.purchasedProduct.definition.id == doubleCoinsProductId)
		{
			_hasDoubleCoins = true;
			Serialize();
			
			if(!_restoringPurchases)
			{
				GoogleAnalyticsV3.getInstance().LogEvent("Purchases", "BuyProduct", AnalyticsProductName(doubleCoinsProductId), 1);
			}
			
			NotifyPurchaseHandlersForProduct(args.purchasedProduct.definition.id, PurchaseStatus.Success);
		}
		else if(args.purchasedProduct.definition.id == removeAdsProductId)
		{
			_removeAdsProductBought = true;
			Serialize();
			
			if(!_restoringPurchases)
			{
				GoogleAnalyticsV3.getInstance().LogEvent("Purchases", "BuyProduct", AnalyticsProductName(removeAdsProductId), 1);
			}
			
			NotifyPurchaseHandlersForProduct(args.purchasedProduct.definition.id, PurchaseStatus.Success);
		}
		else
		{ 
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		
		// Complete tells the store the purchase is finished, including for unrecognised ids.
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log (string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		
		// Handlers are looked up by definition.id, the same key BuyProductWithID queued them
		// under.
		NotifyPurchaseHandlersForProduct (product.definition.id, PurchaseStatus.PurchaseFailed);
	}
	
	private bool _restoringPurchases = false;
	
	#endregion
	
}
