/*
 * Runs in-app purchases through Unity IAP. Init registers the product ids as consumables and
 * starts store initialization, and OnInitialized stores the controller. BuyProduct starts one
 * purchase at a time, and ProcessPurchase or OnPurchaseFailed delivers its outcome to the caller's
 * callback. Title and price lookups read store metadata once initialization has completed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class InAppManager : SingletonMonoBehaviour<InAppManager>, IStoreListener {
	/// <summary>
	/// These fields are static, so the store connection is shared across instances, and a later
	/// Init skips re-initializing once the controller is set.
	/// </summary>
	static IStoreController m_StoreController;
	static IExtensionProvider m_StoreExtensionProvider;
	Action<bool, string, PurchaseFailureReason> OnResult;
	/// <summary>
	/// This is true from the moment a purchase starts until a success or failure callback clears
	/// it; while it is set, further BuyProduct calls are ignored without invoking their callback.
	/// </summary>
	bool m_IsBuying;
	System.Collections.Generic.List<string> m_ConsumableProductIds = new System.Collections.Generic.List<string>();

	public override void Init() {
		System.Collections.Generic.List<string> productIds = new System.Collections.Generic.List<string>();
		productIds.Add("gold_00");
		productIds.Add("gold_01");
		productIds.Add("gold_02");
		productIds.Add("noads");
		productIds.Add("package_00");

		Init(productIds);
	}

	/// <summary>
	/// The ids are added to the list before the check because InitializePurchasing reads this list
	/// when it builds the store configuration.
	/// </summary>
	void Init(System.Collections.Generic.List<string> productIds) {
		m_ConsumableProductIds.AddRange(productIds);
		if(m_StoreController == null) { // If we haven't set up the Unity Purchasing reference
			InitializePurchasing();
		}
	}

	public void InitializePurchasing() {
		if(IsInitialized()) {
			// ... we are already initialized - exit
			return;
		}
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for(int i = 0; i < m_ConsumableProductIds.Count; i++) {
			builder.AddProduct(m_ConsumableProductIds[i], ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		Debug.Log("InApp: OnInitialized");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("InApp: OnInitializeFailed InitializationFailureReason:" + error);
	}

	public string GetTitle(string productId) {
		if(m_StoreController == null) {
			return null;
		}

		var product = m_StoreController.products.WithID(productId);
		if(product != null) {
			// Everything from the first '(' on is dropped, so a store title such as "100 Gold (My
			// Game)" becomes "100 Gold".
			string[] nameTrim = product.metadata.localizedTitle.Split('(');
			if(nameTrim.Length > 0) {
				return nameTrim[0].Trim();
			}
		}
		// This returns null before initialization but "not init" for an id the store does not
		// know.
		return "not init";
	}

	public string GetPrice(string productId) {
		if(m_StoreController == null) {
			return null;
		}

		var product = m_StoreController.products.WithID(productId);
		if(product != null) {
			return product.metadata.localizedPriceString;
		}
		return "not init";
	}

	public void BuyProduct(string productId, Action<bool, string, PurchaseFailureReason> callback) {
		if(IsInitialized()) {
			if(!m_IsBuying) {
				m_IsBuying = true;
				// ... look up the product and consider the test.
				var uproduct = m_StoreController.products.WithID(productId);
				// If the product is missing or unavailable, the flag is reset and the callback is
				// neither stored nor called.
				if(uproduct != null && uproduct.availableToPurchase) {
					OnResult = callback;
					Debug.Log(string.Format("InApp: Purchasing product asychronously: '{0}'", uproduct.definition.id));
					m_StoreController.InitiatePurchase(uproduct);
				}
				else {
					Debug.Log("InApp: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					m_IsBuying = false;
				}
			}
		} else {
			// Here too the callback is not invoked.
			Debug.Log("InApp: BuyProductID FAIL. Not initialized.");
		}
	}

	public PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args) {
		bool validPurchase = true;
		// Success passes PurchaseFailureReason.Unknown because no failure applies; clearing
		// OnResult afterwards keeps a later event from reaching the same callback.
		if (validPurchase && OnResult != null) {
			OnResult(true, args.purchasedProduct.definition.id, PurchaseFailureReason.Unknown);
			OnResult = null;
		}

		// The flag is reset even when OnResult was null, so it never outlives a processed
		// purchase.
		m_IsBuying = false;
		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch.  Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log(string.Format("Inapp: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		if(OnResult != null) {
			OnResult(false, product.definition.id, failureReason);
			OnResult = null;
		}
		m_IsBuying = false;
	}
}
