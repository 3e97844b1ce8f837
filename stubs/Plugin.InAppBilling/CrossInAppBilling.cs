// Stand-in for Plugin.InAppBilling's CrossInAppBilling and its store (package Plugin.InAppBilling,
// not served here), written from LanteTor's LicensingHelper. This machine has no app store, so the
// store answers unpaid: it sells no product, knows no purchase, and a purchase fails with
// PurchaseError.ItemUnavailable, which LicensingHelper turns into its message. Only a test's own
// call to AddPurchase puts a purchase in it; nothing in the app, the host or this stand-in does.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        private static readonly InAppBillingStore _current = new InAppBillingStore();

        /// <summary>
        /// The store can be reached (it answers unpaid).
        /// </summary>
        public static bool IsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// The store.
        /// </summary>
        public static InAppBillingStore Current
        {
            get { return _current; }
        }
    }

    public class InAppBillingStore
    {
        private readonly List<(ItemType itemType, InAppBillingPurchase purchase)> _purchases = new List<(ItemType, InAppBillingPurchase)>();

        /// <summary>
        /// Connects to the store; it is on this machine, so this always succeeds.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Ends the connection.
        /// </summary>
        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The store's products among productIds: none, as it sells nothing.
        /// </summary>
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        }

        /// <summary>
        /// The purchases of that item type (none unless a test added some).
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (_purchases)
            {
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.Where(e => e.itemType == itemType).Select(e => e.purchase).ToList());
            }
        }

        /// <summary>
        /// Buys productId: the store sells nothing, so this fails with ItemUnavailable.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.ItemUnavailable,
                $"The store on this machine sells no product ({productId})."));
        }

        /// <summary>
        /// Acknowledges the purchases with these transaction ids; each answer is true for a
        /// purchase the store holds (which is then acknowledged) and false for any other id.
        /// </summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifiers)
        {
            var results = new List<(string Id, bool Success)>();
            lock (_purchases)
            {
                foreach (string id in transactionIdentifiers)
                {
                    var held = _purchases.Where(e => e.purchase.TransactionIdentifier == id).Select(e => e.purchase).ToList();
                    foreach (var purchase in held)
                        purchase.IsAcknowledged = true;
                    results.Add((id, held.Count > 0));
                }
            }
            return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
        }

        /// <summary>
        /// For tests only: puts a purchase in the store. Nothing in the app, the host or this
        /// stand-in calls it, so outside a test the store never holds a purchase.
        /// </summary>
        public void AddPurchase(ItemType itemType, InAppBillingPurchase purchase)
        {
            lock (_purchases)
            {
                _purchases.Add((itemType, purchase));
            }
        }
    }
}
