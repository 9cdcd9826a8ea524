// Stand-in for Plugin.InAppBilling (an app-store billing service); written from the calls in
// Velbezo.Core. It answers unpaid: no purchase is owned and a purchase does not complete. Only a
// test's own call to RecordPurchase makes a product owned and its purchase complete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase
    }

    public enum PurchaseState
    {
        Purchased
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<InAppBillingPurchase> _recorded = new List<InAppBillingPurchase>();

        /// <summary>
        /// For tests only: makes the product owned, so its purchase completes.
        /// </summary>
        public void RecordPurchase(string productId)
        {
            _recorded.Add(new InAppBillingPurchase { ProductId = productId, PurchaseToken = Guid.NewGuid().ToString(), State = PurchaseState.Purchased });
        }

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_recorded.ToList());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            return Task.FromResult(_recorded.FirstOrDefault(p => p.ProductId == productId));
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            return Task.FromResult(_recorded.Any(p => p.PurchaseToken == purchaseToken));
        }
    }
}
