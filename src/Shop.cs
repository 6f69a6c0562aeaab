/*
 * Sells the full version and the no-ad product through Unity IAP. Awake registers both as
 * non-consumable and starts initialization with this object as listener, and OnInitialized keeps
 * the controller that purchases and restores use. Each processed purchase sends its product id to
 * UnlockProducts on this same GameObject.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store, beside MGWaterGlobal: the full version and the no-ad product. Each product bought
/// or restored goes to MGWaterGlobal's UnlockProducts.
/// </summary>
public class Shop : MonoBehaviour, IStoreListener
{
    private IStoreController storeController = null;

    void Awake() {
        ConfigurationBuilder builder = new ConfigurationBuilder();
        builder.AddProduct(MGWaterGlobal.FULL_VERSION, ProductType.NonConsumable);
        builder.AddProduct(MGWaterGlobal.NO_AD, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void UnlockFullVersion() {
        storeController.InitiatePurchase(MGWaterGlobal.FULL_VERSION);
    }

    public void RestorePurchase() {
        storeController.RestoreTransactions();
    }

    public void OnInitialized(IStoreController controller) {
        storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        gameObject.SendMessage("UnlockProducts", e.purchasedProduct.definition.id);
        // Complete tells Unity IAP the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        Debug.Log("Purchase failed: " + product.definition.id + " " + reason);
    }
}
