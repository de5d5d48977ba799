using System;

namespace Game.Store
{
    /// <summary>
    /// Real-money purchases: hands a product to the platform store and has the server check what was paid.
    /// </summary>
    public interface IPurchaseProcessor
    {
        bool isSandbox();
        void sendRequest(string productId, string itemType, string itemId, string itemIdent, string currency, float price, string product, int priceTier, Action onSend, Action onError);
        void triggerUnfinishedTransactions();
    }
}
