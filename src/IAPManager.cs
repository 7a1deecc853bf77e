/*
 * Registers six consumable gem packs and one non-consumable full-version product with Unity IAP,
 * then reports the store's answers through two callbacks. getInstnace creates the single instance
 * and starts initialization. Unity IAP later calls OnInitialized, which fills the product list, or
 * OnInitializeFailed, and either one calls initCB. BuyProductID works only after OnInitialized has
 * stored the controller, and the purchase outcome goes to purchaseCB.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

/// <summary>
/// Lists the store products (the gem packs and the full version) and buys them through Unity IAP.
/// The results go to initCB and purchaseCB; purchaseCB gets null when a purchase fails.
/// </summary>
public class IAPManager : IStoreListener {
	public delegate void OnInitDelegate(bool bResult);
	public delegate void OnPurchaseDelegate(IAPProduct product);

	/// Gems of each gem pack, by its index (add_gem_1 ... add_gem_6).
	private static readonly int[] GEM_AMOUNTS = { 10, 40, 100, 160, 230, 300 };

	public static IAPManager instance = null;

	public OnInitDelegate initCB = null;
	public OnPurchaseDelegate purchaseCB = null;

	private IStoreController storeController = null;
	private List<IAPProduct> products = new List<IAPProduct>();

	/// <summary>
	/// Initialization starts on the first call only, and later calls return the same object even if
	/// it failed.
	/// </summary>
	public static IAPManager getInstnace() {
		if (instance == null) {
			instance = new IAPManager();
			instance.init();
		}
		return instance;
	}

	private void init() {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// Ids are the prefix plus 1 to 6, matching the one-based gem index used in OnInitialized.
		for (int i = 1; i <= GEM_AMOUNTS.Length; i++) {
			builder.AddProduct(IAPProduct.GEM_PRODUCT_PREFIX + i, ProductType.Consumable);
		}
		builder.AddProduct(IAPProduct.FULL_VERSION_PRODUCT, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public List<IAPProduct> getProducts() {
		return products;
	}

	public IAPProduct getProductById(string id) {
		return products.Find(p => p.id == id);
	}

	public void BuyProductID(string id) {
		// Until OnInitialized runs, storeController is null, so every request ends in
		// purchaseCB(null).
		Product product = (storeController != null) ? storeController.products.WithID(id) : null;
		if (product != null && product.availableToPurchase) {
			Utils.log("purchasing product: " + id);
			storeController.InitiatePurchase(product);
		} else {
			Utils.logWarning("cannot purchase product: " + id);
			if (purchaseCB != null) {
				purchaseCB(null);
			}
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
		// Clearing keeps a repeated initialization from duplicating entries.
		products.Clear();
		foreach (Product p in controller.products.all) {
			IAPProduct product = IAPProduct.getInstance(p.definition.id);
			product.title = p.metadata.localizedTitle;
			product.price = (float)p.metadata.localizedPrice;
			// With the invariant culture the separator is always a dot, so 4.99 becomes "4.99".
			product.priceStr = p.metadata.localizedPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			// The currency sign is what is left of the store's price string without the number, e.g. "$".
			product.currency = System.Text.RegularExpressions.Regex.Replace(p.metadata.localizedPriceString, "[0-9.,]", "").Trim();
			int gemIndex = product.getGemProductIndex();
			// Gem index 3 gives GEM_AMOUNTS[2] = 100, and any index outside 1 to 6 gets amount 1.
			product.amount = (gemIndex >= 1 && gemIndex <= GEM_AMOUNTS.Length) ? GEM_AMOUNTS[gemIndex - 1] : 1;
			products.Add(product);
		}
		if (initCB != null) {
			initCB(true);
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Utils.logWarning("IAP initialization failed: " + error);
		if (initCB != null) {
			initCB(false);
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		// If the id is not in products this is null, and purchaseCB receives null as it does for a
		// failure.
		IAPProduct product = getProductById(e.purchasedProduct.definition.id);
		Utils.log("purchased product: " + product);
		if (purchaseCB != null) {
			purchaseCB(product);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Utils.logWarning("purchase failed: " + (product != null ? product.definition.id : null) + ", " + reason);
		if (purchaseCB != null) {
			purchaseCB(null);
		}
	}
}//End of - class
