/*
 * Drives Unity IAP. Init registers one product per SubscriptionType value, named after it, and
 * Ready holds once the store calls OnInitialized. Only one purchase runs at a time: Buy stores the
 * product and the caller's callback, and ProcessPurchase or OnPurchaseFailed settles them when the
 * store answers for that same product. Ownership is read fresh from product receipts on every
 * query.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

// The in-app store. Products are named after SubscriptionType; NoAds and Subscribed come only from the
// store's receipts, never from a setting.
public class IAPWrapper : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    private static IAPWrapper s_instance;

    public event Action<bool, SubscriptionType> OnPurchase;

    private IStoreController m_controller;
    private IExtensionProvider m_extensions;
    private Product m_pending;
    private Action<bool, SubscriptionType, PurchaseFailureReason> m_pendingCallback;

    public static IAPWrapper Instance
    {
        get { return s_instance; }
    }

    public static bool Ready
    {
        get { return s_instance != null && s_instance.m_controller != null; }
    }

    public bool NoAds
    {
        // Any owned subscription also removes ads.
        get { return Subscribed || Owned(SubscriptionType.remove_ads); }
    }

    public bool Subscribed
    {
        get
        {
            return Enum.GetValues(typeof(SubscriptionType)).Cast<SubscriptionType>()
                .Any(t => t != SubscriptionType.remove_ads && Owned(t));
        }
    }

    private void Awake()
    {
        s_instance = this;
    }

    public void Init()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (SubscriptionType type in Enum.GetValues(typeof(SubscriptionType)))
        {
            // remove_ads is bought once; every other value is a subscription.
            builder.AddProduct(type.ToString(), type == SubscriptionType.remove_ads ? ProductType.NonConsumable : ProductType.Subscription);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct(SubscriptionType type, string place, Action<bool, SubscriptionType, PurchaseFailureReason> callback)
    {
        Buy(Ready ? m_controller.products.WithID(type.ToString()) : null, type, callback);
    }

    public void BuyProductStoreSpecific(string productId, string place, Action<bool, SubscriptionType, PurchaseFailureReason> callback)
    {
        Buy(Ready ? m_controller.products.WithStoreSpecificID(productId) : null, default(SubscriptionType), callback);
    }

    public void RestorePurchases(Action<bool> callback)
    {
        if (!Ready)
        {
            callback.SafeInvoke(false);
            return;
        }
        // Goes through the Google Play extension and passes its result straight to the caller.
        m_extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result => callback.SafeInvoke(result));
    }

    private void Buy(Product product, SubscriptionType type, Action<bool, SubscriptionType, PurchaseFailureReason> callback)
    {
        // The reason is chosen in this order: store not ready gives PurchasingUnavailable, no such
        // product gives ProductUnavailable, otherwise another purchase is still pending.
        if (product == null || m_pending != null)
        {
            callback.SafeInvoke(false, type, !Ready ? PurchaseFailureReason.PurchasingUnavailable
                : product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.ExistingPurchasePending);
            return;
        }
        m_pending = product;
        m_pendingCallback = callback;
        m_controller.InitiatePurchase(product);
    }

    private bool Owned(SubscriptionType type)
    {
        Product product = Ready ? m_controller.products.WithID(type.ToString()) : null;
        return product != null && product.hasReceipt;
    }

    private static SubscriptionType TypeOf(Product product)
    {
        SubscriptionType type;
        // An id that names no value leaves the default, the enum's zero value.
        Enum.TryParse(product.definition.id, out type);
        return type;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("IAP init failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        // Copies receipt ownership into AppData; this line only ever turns the flag on.
        if (NoAds)
        {
            AppData.NoAds = true;
        }
        // Purchases this class didn't start skip the caller's callback but still raise OnPurchase.
        if (product == m_pending)
        {
            Settle(true, PurchaseFailureReason.Unknown);
        }
        OnPurchase.SafeInvoke(true, TypeOf(product));
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        if (product != null && product == m_pending)
        {
            Settle(false, reason);
        }
    }

    private void Settle(bool success, PurchaseFailureReason reason)
    {
        Action<bool, SubscriptionType, PurchaseFailureReason> callback = m_pendingCallback;
        SubscriptionType type = TypeOf(m_pending);
        // Pending state is cleared before the callback runs, so the callback can start another
        // purchase.
        m_pending = null;
        m_pendingCallback = null;
        callback.SafeInvoke(success, type, reason);
    }
}
