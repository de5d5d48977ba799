/*
 * Prevents overlapping purchases by keeping one pending product id and one error callback.
 * sendRequest sets both, and either store callback clears them. sendRequest itself only records
 * the request and calls onSend; the store binding's events drive the rest. Store events are
 * subscribed in the constructor and released in Dispose.
 */
using System;
using Data.Server.Game;
using Server;

namespace Game.Store
{
    /// <summary>
    /// Sends one purchase at a time through the platform store; a finished payment is checked by the server
    /// (payment_check) before the transaction is closed, a refused one calls the request's onError.
    /// </summary>
    public class PurchaseProcessor : IPurchaseProcessor, IDisposable
    {
        private const string LogTag = "PurchaseProcessor";

        private readonly ILog _log;
        private readonly IServer _server;
        private readonly Platform.Store.IStoreBinding _store;
        /// <summary>
        /// Non-null while a purchase is in flight; this is what makes a second sendRequest fail.
        /// </summary>
        private string _pendingProductId;
        private Action _onError;

        public PurchaseProcessor(ILog log, IServer server, Platform.Store.IStoreBinding store)
        {
            _log = log;
            _server = server;
            _store = store;
            _store.onProductPurchased += onPurchased;
            _store.onPurchaseError += onPurchaseError;
        }

        public void Dispose()
        {
            _store.onProductPurchased -= onPurchased;
            _store.onPurchaseError -= onPurchaseError;
        }

        public bool isSandbox()
        {
            return _store.isSandbox();
        }

        public void sendRequest(string productId, string itemType, string itemId, string itemIdent, string currency, float price, string product, int priceTier, Action onSend, Action onError)
        {
            // A request made while another is pending is refused at once through its own onError,
            // and the pending purchase is left untouched.
            if (_pendingProductId != null)
            {
                _log.LogErrorFormat(LogTag, "purchase of '{0}' is still in progress", _pendingProductId);
                if (onError != null) onError();
                return;
            }

            _log.LogFormat(LogTag, "purchase '{0}' for {1} '{2}' ({3} {4})", productId, itemType, itemId, price, currency);
            _pendingProductId = productId;
            _onError = onError;
            if (onSend != null) onSend();
        }

        public void triggerUnfinishedTransactions()
        {
            _store.triggerUnfinishedTransactions();
        }

        private void onPurchased(string transactionId, string productId, string receipt)
        {
            _log.LogFormat(LogTag, "paid '{0}', transaction '{1}'", productId, transactionId);
            // State is cleared before the server check, so a new purchase may start while
            // payment_check is still in flight.
            clear();
            // The store transaction is finished only inside the server's answer callback, so it
            // stays open until that answer arrives.
            _server.sendMessage(new SMPaymentCheck(), answer => _store.finishTransaction(transactionId, productId));
        }

        private void onPurchaseError(string transactionId, string productId, string error)
        {
            _log.LogErrorFormat(LogTag, "purchase of '{0}' failed: {1}", productId, error);
            // The callback is copied before clear. If onError starts a new purchase, that new
            // request's state is not wiped afterwards.
            var onError = _onError;
            clear();
            if (onError != null) onError();
        }

        private void clear()
        {
            _pendingProductId = null;
            _onError = null;
        }
    }
}
