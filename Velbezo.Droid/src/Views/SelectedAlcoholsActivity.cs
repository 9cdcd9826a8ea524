/*
 * Shows the chosen drinks with a toolbar title and a floating button that deletes them all. When
 * the view model raises ShowAdEvent, an interstitial ad is shown if one is available, and
 * ContinueCommand runs after the ad or at once when there is none. The event is subscribed in
 * OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Views;
using CheeseBind;
using Google.Android.Material.FloatingActionButton;
using MvvmCross.DroidX.RecyclerView;
using System;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class SelectedAlcoholsActivity : BaseActivity<SelectedAlcoholsViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_selectedalcohols);

            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.selecteddrinks_titel), true);

            // Events
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        protected override void OnDestroy()
        {
            // Events
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }

        #region Events
        /// <summary>
        /// Cheeseknife wires this handler to the fab, so it needs the Bind call in OnCreate.
        /// </summary>
        [OnClick(Resource.Id.fab)]
        private void Fab_Click(object sender, EventArgs e)
        {
            // The command is run without checking CanExecute.
            ViewModel.DeleteAllCommand.Execute();
        }

        private void ShowAdEvent_Handler(object? sender, EventArgs e)
        {
            // Show ad and execute continue after ad
            if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new Listeners.FullScreenContentCallback(ViewModel.ContinueCommand)))
            {
                ViewModel.ContinueCommand.Execute();
            }
        }
        #endregion
    }
}
