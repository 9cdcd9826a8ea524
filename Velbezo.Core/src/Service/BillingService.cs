/*
 * Wraps the in-app billing plugin for a single non-consumable product. Each method connects, does
 * one query or one purchase, and disconnects in a finally block, so a connection opened inside the
 * try is closed on every exit path, including early returns and caught exceptions. Exceptions are
 * logged to the analytics service and turned into false, so callers only ever see true or false.
 */
using MvvmCross;
using Plugin.InAppBilling;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velbezo.Core.Service
{
    public class BillingService : IBillingService
    {
        private readonly IFirebaseAnalyticsService _analyticsService;

        /// <summary>
        /// This is the one product id that both methods query or buy.
        /// </summary>
        private readonly string PRODUCT_ID = "remove_ads";

        public BillingService()
        {
            _analyticsService = Mvx.IoCProvider.Resolve<IFirebaseAnalyticsService>();
        }

        /// <summary>
        /// Sprawdza czy produkt jest już kupiony
        /// </summary>
        /// <returns>True - jeżeli kupiony, w przeciwnym wypadku false.</returns>
        public async Task<bool> CheckIsPurchased()
        {
            // On a platform without billing support, this returns false before the try, so no
            // connect or disconnect happens.
            if (!CrossInAppBilling.IsSupported)
            {
                return false;
            }

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();

                if (!connected)
                {
                    return false;
                }
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                // The null-conditional call plus "== true" makes a null purchase list count as not
                // purchased, the same as an empty list or a list without this product.
                if (purchases?.Any(p => p.ProductId == PRODUCT_ID) == true)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _analyticsService.LogError(e.Message);
            }
            finally
            {
                // Runs after the return inside the try as well, so the method disconnects before
                // the caller gets true or false.
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            return false;
        }

        /// <summary>
        /// Wykonuje zakup produktu
        /// </summary>
        /// <returns>True - jeżeli zakup został potwierdzony, w przeciwnym wypadku false. </returns>
        public async Task<bool> PurchaseItem()
        {

            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return false;
                }

                var purchase = await billing.PurchaseAsync(PRODUCT_ID, ItemType.InAppPurchase);

                // Only a Purchased state goes on to acknowledgement; a null result or any other
                // state falls through to the final false.
                if (purchase != null && purchase.State == PurchaseState.Purchased)
                {
                    // The purchase counts as done only if the acknowledgement also succeeds; a
                    // purchase that completed but was not acknowledged returns false.
                    var consumedPurchase = await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    if (consumedPurchase)
                    {
                        return true;
                    }
                    return false;
                }

            }
            catch (InAppBillingPurchaseException ex)
            {
                _analyticsService.LogError(ex.Message);
            }
            catch (Exception ex)
            {
                _analyticsService.LogError(ex.Message);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            return false;
        }
    }
}
