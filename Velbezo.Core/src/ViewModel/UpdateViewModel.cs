/*
 * Chooses where the app goes after this screen. Continue first validates the purchase state and
 * counts the app run. It then opens the privacy screen if privacy is unconfirmed, otherwise the
 * units screen if data is not set, otherwise the main screen with Common.ClearBackStackBundle.
 * Purchase validation repeats until it succeeds once, storing any refunded orders and whether ads
 * are disabled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Velbezo.Core.ViewModel
{
    public class UpdateViewModel : BaseViewModel
    {
        public UpdateViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }

        public void Continue()
        {
            // The task runs on the thread pool and is not awaited, so Continue returns at once and
            // any navigation exception goes unobserved here.
            Task.Run(async () => 
            {
                await ValidatePurchase();
                SettingsService.AppRunCount++;

                if (!SettingsService.IsPrivacyConfirmed)
                {
                    await NavigationService.Navigate<PrivacyViewModel>();
                }
                else if (!SettingsService.IsDataSets)
                {
                    await NavigationService.Navigate<UnitsViewModel>();
                }
                else
                {
                    await NavigationService.Navigate<MainViewModel>(Common.ClearBackStackBundle);
                }
            });
        }

        private async Task ValidatePurchase()
        {
            Log.LogTrace($"{TAG}.ValidatePurchase");

            try
            {
                if (!SettingsService.IsPurchaseValidated)
                {
                    var refundedOrders = await GetRefundedOrders();
                    // Stored refunded orders are overwritten only when at least one is returned.
                    if (refundedOrders.Any())
                    {
                        SettingsService.RefundedOrders = refundedOrders;
                    }
                    SettingsService.IsDisabledAds = await billingService.CheckIsPurchased();
                    SettingsService.IsPurchaseValidated = true;
                }
            }
            catch (Exception ex)
            {
                // A failure leaves IsPurchaseValidated false, so validation is tried again on the
                // next Continue.
                Log.LogError(ex, "");
            }
        }
    }
}
