/*
 * Keeps one persistent object that plays the music and handles in-app purchases of two
 * non-consumable products. The first instance to be enabled survives scene loads, keeps the screen
 * awake, starts Unity Purchasing and caches its AudioSource; any later copy destroys itself.
 * BuyProductID and Restore do nothing until the store answers in OnInitialized. ProcessPurchase
 * then applies each product's effect through the objects tagged LevelManager and Menu.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class Audio : MonoBehaviour, IStoreListener {

	AudioSource a;

	GameObject[] temp;
	Transform[] Enemies;
	Transform KeyObject;
	Transform p;
	Transform e;

	private IStoreController m_StoreController;          // The Unity Purchasing system.
	private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	/// <summary>
	/// Game-side product ids. InitializePurchasing maps each one to per-store ids through an IDs
	/// table, and ProcessPurchase compares against these keys, not against the store ids.
	/// </summary>
	private string UnlockAllKey = "unlockall";
	private string RemoveAdsKey = "removeads";

	private string IOSIDRemoveAds = "com.example.lastlight.removeadsL";
	private string ANDROIDIDRemoveAds = "com.example.lastlight.removeads";
	private string IOSIDUnlockAll = "com.example.lastlight.unlockallL";
	private string MACIDUnlockAll = "com.example.lastlight.unlockall";
	private string WINDOWSIDUnlockAll = "com.example.lastlight.unlockall";
	private string ANDROIDIDUnlockAll = "com.example.lastlight.unlockall";

	/// <summary>
	/// Returns early once the store is ready, so a second listener is not registered.
	/// Initialization is asynchronous, and its result arrives later in OnInitialized or
	/// OnInitializeFailed.
	/// </summary>
	public void InitializePurchasing(){
		if (IsInitialized()){
			return;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance());

		builder.AddProduct (RemoveAdsKey, ProductType.NonConsumable, new IDs{
			{ IOSIDRemoveAds, AppleAppStore.Name },
			{ ANDROIDIDRemoveAds, GooglePlay.Name },
		});

		builder.AddProduct (UnlockAllKey, ProductType.NonConsumable, new IDs{
			{ IOSIDUnlockAll, AppleAppStore.Name },
			{ ANDROIDIDUnlockAll, GooglePlay.Name },
			{ MACIDUnlockAll, MacAppStore.Name },
			{ WINDOWSIDUnlockAll, WinRT.Name }
		});
		UnityPurchasing.Initialize (this, builder);
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions){
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	/// <summary>
	/// OnInitialized sets both references together, so either one being null means the store is not
	/// ready.
	/// </summary>
	private bool IsInitialized (){
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Does nothing silently when the store is not ready, the id is unknown or the product is not
	/// purchasable. The outcome of a purchase arrives in ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void BuyProductID (string productId){
		if (IsInitialized ()){
			Product product = m_StoreController.products.WithID (productId);
			if (product != null && product.availableToPurchase){
				m_StoreController.InitiatePurchase (product);
			}
		}
	}

	/// <summary>
	/// Returning Complete tells Unity Purchasing the product was delivered. After RemoveAds the
	/// menu is always reset, but after UnlockAll it is reset only when the active scene has build
	/// index 1.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args){
		if (args.purchasedProduct.definition.id == RemoveAdsKey){
			GameObject.FindGameObjectWithTag ("LevelManager").GetComponent<LevelManager> ().SetSettingsKey ("RemoveAds", true);
			Menu.DisableAds = true;
			GameObject.FindGameObjectWithTag ("Menu").GetComponent<Menu> ().Reset ();
		} else if (args.purchasedProduct.definition.id == UnlockAllKey) {
			GameObject.FindGameObjectWithTag ("LevelManager").GetComponent<LevelManager> ().UnlockAll ();
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex == 1) {
				GameObject.FindGameObjectWithTag ("Menu").GetComponent<Menu> ().Reset ();
			}
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason){
	}

	public void OnInitializeFailed(InitializationFailureReason error){
	}


	public void Restore () {
		if (IsInitialized())
		{
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// The callback only logs the result; restored products are delivered again through
			// ProcessPurchase.
			apple.RestoreTransactions(result => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
	}

	public void SwitchMusicMute(bool active){
		a.enabled = active;
	}
	/// <summary>
	/// Static, so the flag outlives scene reloads and marks that a persistent instance already
	/// exists.
	/// </summary>
	static bool created = false;
	private void OnEnable(){
		if (!created) {
			// this is the first instance - make it persist
			created = true;
			DontDestroyOnLoad(this.gameObject);
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			InitializePurchasing ();
			a = GetComponent<AudioSource> ();
		} else {
			// this must be a duplicate from a scene reload - DESTROY!
			Destroy(this.gameObject);
		} 
	}
}
