// Stand-in for the Unibill store: initialises with nothing owned and every purchase fails as cancelled, unless a test completes it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
    public enum UnibillState
    {
        SUCCESS,
        SUCCESS_WITH_ERRORS,
        CRITICAL_ERROR
    }

    public enum PurchaseFailureReason
    {
        USER_CANCELLED
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) {
            Id = id;
        }

        public string Id { get; private set; }
    }

    public class PurchasableItem
    {
        internal PurchasableItem(string id) {
            Id = id;
        }

        public string Id { get; private set; }
    }

    public class PurchaseEvent
    {
        internal PurchaseEvent(PurchasableItem item) {
            PurchasedItem = item;
        }

        public PurchasableItem PurchasedItem { get; private set; }
    }

    public class PurchaseFailedEvent
    {
        internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason) {
            PurchasedItem = item;
            Reason = reason;
        }

        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }
    }

    public static class Unibiller
    {
        private static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

        public static event Action<UnibillState> onBillerReady;
        public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
        public static event Action<PurchaseFailedEvent> onPurchaseFailed;
        public static event Action<bool> onTransactionsRestored;
        public static event Action<PurchasableItem> onPurchaseDeferred;

        public static void Initialise(List<ProductDefinition> runtimeProducts = null) {
            if (runtimeProducts != null) {
                foreach (ProductDefinition product in runtimeProducts) {
                    GetPurchasableItemById(product.Id);
                }
            }
            Debug.Log("Unibill: store ready, nothing owned");
            // The ready event fires before Initialise returns, so handlers must already be
            // attached; the real Unibill reports readiness later, once the platform store answers.
            if (onBillerReady != null) {
                onBillerReady(UnibillState.SUCCESS);
            }
        }

        public static PurchasableItem GetPurchasableItemById(string id) {
            PurchasableItem item;
            // Any id gives an item here, made on first request and the same object after that;
            // Unibill itself looks ids up in its configured inventory.
            if (!items.TryGetValue(id, out item)) {
                item = new PurchasableItem(id);
                items[id] = item;
            }
            return item;
        }

        /// <summary>
        /// No payment can be made here: the purchase fails as cancelled by the player.
        /// </summary>
        public static void initiatePurchase(string purchasableId, string developerPayload = "") {
            // The developer payload is ignored here; the real store passes it on with the
            // purchase.
            PurchasableItem item = GetPurchasableItemById(purchasableId);
            Debug.Log("Unibill: purchase of " + purchasableId + " cancelled");
            if (onPurchaseFailed != null) {
                onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.USER_CANCELLED));
            }
        }

        public static void initiatePurchase(PurchasableItem purchasable, string developerPayload = "") {
            initiatePurchase(purchasable.Id, developerPayload);
        }

        /// <summary>
        /// Nothing was ever bought, so nothing comes back; the restore itself succeeds.
        /// </summary>
        public static void restoreTransactions() {
            Debug.Log("Unibill: transactions restored, nothing owned");
            if (onTransactionsRestored != null) {
                onTransactionsRestored(true);
            }
        }

        /// <summary>
        /// For tests only: completes a purchase of the product as the store would after payment.
        /// </summary>
        public static void CompleteTestPurchase(string purchasableId) {
            Debug.Log("Unibill: test purchase of " + purchasableId + " completed");
            if (onPurchaseCompleteEvent != null) {
                onPurchaseCompleteEvent(new PurchaseEvent(GetPurchasableItemById(purchasableId)));
            }
        }
    }
}
