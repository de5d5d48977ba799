/*
 * Connects the game's store interface to the native StoreKitBridge plugin. The constructor
 * subscribes to the bridge's purchase and error callbacks, then initializes the bridge with a key
 * taken from the settings. updateProducts reads the store config, asks the bridge to validate the
 * configured item ids, and caches the returned products for getProducts. Purchase and error
 * callbacks that arrive while nothing is subscribed are buffered, replayed to the delegate when a
 * handler is next added, and then cleared. Dispose detaches from the bridge.
 */
using System;
using System.Collections.Generic;
using Plugins.StoreCommon;
using Plugins.StoreKitPlugin;
using UnityEngine;

namespace Platform.Store {
	public class StoreBinding : IStoreBinding, IDisposable {
		private const string LogTag = "StoreBinding";

		/// <summary>
		/// Adding a handler first combines it into the backing delegate, then replays every
		/// buffered purchase through the whole delegate, so a subscriber attached after the bridge
		/// reported still receives those purchases once; clearing the list stops later subscribers
		/// from getting them again.
		/// </summary>
		public event Action<string, string, string> onProductPurchased {
			add {
				_onProductPurchased += value;
				if (_delayedPurchases.Count > 0) {
					foreach (PurchaseData d in _delayedPurchases) {
						_onProductPurchased(d.transactionId, d.productId, d.receipt);
					}
					_delayedPurchases.Clear();
				}
			}
			remove { _onProductPurchased -= value; }
		}

		/// <summary>
		/// Same replay-then-clear rule as onProductPurchased, applied to buffered purchase errors.
		/// </summary>
		public event Action<string, string, string> onPurchaseError {
			add {
				_onPurchaseError += value;
				if (_delayedErrors.Count > 0) {
					foreach (PurchaseErrorData d in _delayedErrors) {
						_onPurchaseError(d.transactionId, d.productId, d.error);
					}
					_delayedErrors.Clear();
				}
			}
			remove { _onPurchaseError -= value; }
		}

		public event Action onUpdateComplete;

		/// <summary>
		/// Backing delegates for the public events; a null value means no subscriber, and the
		/// bridge handlers test exactly that to choose between dispatching and buffering.
		/// </summary>
		private event Action<string, string, string> _onProductPurchased;
		private event Action<string, string, string> _onPurchaseError;

		private SavedProducts _savedProducts;
		private readonly List<PurchaseData> _delayedPurchases = new List<PurchaseData>();
		private readonly List<PurchaseErrorData> _delayedErrors = new List<PurchaseErrorData>();

		public StoreBinding() {
			StoreKitBridge.onPurchased += onProductPurchasedHandler;
			StoreKitBridge.onError += onProductPurchaseErrorHandler;
			StoreKitBridge.init(TheGame.ioc.getClass<Core.ISettings>(false).serviceSettings.googlePublicKey);
		}

		public void Dispose() {
			StoreKitBridge.onPurchased -= onProductPurchasedHandler;
			StoreKitBridge.onError -= onProductPurchaseErrorHandler;
		}
	
		public IList<StoreProduct> getProducts() {
			// Null until the first successful updateProducts; after that it is the list from the
			// most recent success.
			return _savedProducts == null ? null : _savedProducts.products;
		}

		public void updateProducts(Action onDone, Action<string> onError) {
			// The config is read on each call, so a refresh validates whatever items the config
			// holds at that moment.
			Game.Store.StoreConfig config = TheGame.ioc.getClass<Game.Store.IStoreConfigReader>(false).getConfig();
			requestProducts(config.items, products => {
				Game.IGameModel gameModel = TheGame.ioc.getClass<Game.IGameModel>(false);
				// A fresh cache replaces the old one only on success; on error the previously
				// cached products stay visible through getProducts.
				_savedProducts = new SavedProducts();
				_savedProducts.version = config.store_rev;
				_savedProducts.products.AddRange(products);

				if (onDone != null) {
					onDone();
				}
			}, error => {
				onError(error);
			});
		}

		public void purchaseProduct(string productId, string payload) {
			StoreKitBridge.purchaseProduct(productId, payload);
		}

		public void finishTransaction(string transactionId, string productId = "") {
			StoreKitBridge.finishTransaction(transactionId, productId);
		}

		public void triggerUnfinishedTransactions() {
			StoreKitBridge.triggerUnfinishedTransactions();
		}

		public bool isSandbox() {
			return StoreKitBridge.isSandbox();
		}

		public bool isAvailable() {
			return StoreKitBridge.isAvailable();
		}

		private void requestProducts(IList<string> productIds, Action<IList<StoreProduct>> onDone, Action<string> onError) {
			// The cast assumes the config supplies a List<string>; the array copy is what the
			// bridge receives.
			StoreKitBridge.validateProductIdentifiers((productIds as List<string>).ToArray(), onDone, onError);
		}

		private void onProductPurchasedHandler(string transactionId, string productId, string receipt) {
			Debug.LogFormat("Transaction Id: {0}; productId: {1}, receipt: {2}", transactionId, productId, receipt);
			if (_onProductPurchased != null) {
				_onProductPurchased(transactionId, productId, receipt);
			} else {
				// No subscriber yet, so the purchase is held until a handler is added to
				// onProductPurchased.
				_delayedPurchases.Add(new PurchaseData() {
					transactionId = transactionId,
					productId = productId,
					receipt = receipt
				});
			}
		}

		private void onProductPurchaseErrorHandler(string transactionId, string productId, string error) {
			if (_onPurchaseError != null) {
				_onPurchaseError(transactionId, productId, error);
			} else {
				// No subscriber yet, so the error is held until a handler is added to
				// onPurchaseError.
				_delayedErrors.Add(new PurchaseErrorData() {
					transactionId = transactionId,
					productId = productId,
					error = error
				});
			}
		}

		/// <summary>
		/// Products from the last successful validation, together with the config store_rev they
		/// were requested for.
		/// </summary>
		private class SavedProducts {
			public int version;
			public List<StoreProduct> products = new List<StoreProduct>();
		}
		
		/// <summary>
		/// Arguments of one buffered purchase callback, kept so they can be replayed in arrival
		/// order.
		/// </summary>
		private struct PurchaseData {
			public string transactionId;
			public string productId;
			public string receipt;
		}
		
		private struct PurchaseErrorData {
			public string transactionId;
			public string productId;
			public string error;
		}
	}
}
