/*
 * Declares an in-app store binding: refreshing products with callbacks, listing them, purchasing
 * with a payload, and finishing or re-triggering transactions. Purchases and errors are reported
 * through events that carry three strings.
 */
using System;
using System.Collections.Generic;
using Plugins.StoreCommon;

namespace Platform.Store {
    /// <summary>
    /// Extends IDisposable, so whoever holds an instance is expected to dispose it.
    /// </summary>
    public interface IStoreBinding : IDisposable {
        event Action<string, string, string> onProductPurchased;
        event Action<string, string, string> onPurchaseError;
        event Action onUpdateComplete;

        void updateProducts(Action onDone, Action<string> onError);
        IList<StoreProduct> getProducts();
        void purchaseProduct(string productId, string payload);
        /// <summary>
        /// productId defaults to an empty string, so a transaction can be finished by its id alone.
        /// </summary>
        void finishTransaction(string transactionId, string productId = "");
        void triggerUnfinishedTransactions();
        bool isSandbox();
        bool isAvailable();
    }
}
