/*
 * Common base for the app's MvvmCross activities. It applies the theme before creation,
 * initializes the MAUI platform layer, and fetches an interstitial ad on every resume. It maps the
 * toolbar home button to back navigation and offers helpers for the toolbar, keyboard,
 * RecyclerView tuning, translations and an optional press-back-twice-to-exit mode. Subclasses call
 * SetContentView before SetToolbar, since the toolbar is looked up in the inflated layout.
 */
using Microsoft.Maui.ApplicationModel;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Google.Android.Material.AppBar;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Android.Gms.Ads;

namespace Velbezo.Droid.Views
{
    public abstract class BaseActivity<T> : MvxActivity<T> where T : class, IMvxViewModel
    {
        /// <summary>
        /// Set by the first back press in double-back mode and cleared by a background task two
        /// seconds later.
        /// </summary>
        bool _doubleBackToExitPressedOnce = false;

        /// <summary>
        /// Null when the view model does not derive from BaseViewModel. GetTranslation and
        /// DoubleClickToClose use it without a check.
        /// </summary>
        public BaseViewModel BaseViewModel => ViewModel as BaseViewModel;

        public string TAG => GetType().Name;

        protected bool DoubleClickToBack { get; set; } = false;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // The theme is set before base.OnCreate so it applies to everything the activity
            // creates.
            AndroidHelper.SetTheme(this);

            base.OnCreate(bundle);

            Platform.Init(this, bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();

            MainApplication.InterstitialAdManager.FetchAd();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow enabled by SetToolbar arrives as Android.Resource.Id.Home and is
            // handled like the back key, including the double-press mode.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            if (DoubleClickToBack)
            {
                DoubleClickToClose();
                return;
            }

            base.OnBackPressed();
        }

        public void SetToolbar(string title, bool isArrowVisible = false)
        {
            try
            {
                Android.Util.Log.Debug(TAG, "SetToolbar");

                // Null when the current layout has no materialToolbar; that case is logged as a
                // warning rather than failing.
                var toolbar = FindViewById<MaterialToolbar>(Resource.Id.materialToolbar);

                if (toolbar != null)
                {
                    SetSupportActionBar(toolbar);

                    SupportActionBar.SetDisplayHomeAsUpEnabled(isArrowVisible);

                    AndroidHelper.SetColorFilter(this, toolbar.NavigationIcon);
                    AndroidHelper.SetColorFilter(this, toolbar.OverflowIcon);

                    // The action bar's own title is hidden and the text is put on the toolbar
                    // instead.
                    SupportActionBar.SetDisplayShowTitleEnabled(false);
                    toolbar.Title = title;
                }
                else
                {
                    Android.Util.Log.Warn(TAG, "Toolbar is null");
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, ex.Message);
            }
        }

        public void HideSoftKeyboard()
        {
            // Without a focused view there is no window token to hide the keyboard from.
            if (CurrentFocus == null)
            {
                return;
            }

            var imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);

            CurrentFocus.ClearFocus();
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView)
        {
            recyclerView.HasFixedSize = true;
            // Keeps up to 20 off-screen item views ready. HasFixedSize tells the RecyclerView that
            // its size does not depend on adapter content.
            recyclerView.SetItemViewCacheSize(20);
        }

        protected string GetTranslation(LanguageKey languageKey)
        {
            return BaseViewModel.GetTranslation(languageKey);
        }

        protected void DoubleClickToClose()
        {
            if (_doubleBackToExitPressedOnce)
            {
                this.Finish();
            }
            else
            {
                _doubleBackToExitPressedOnce = true;
                BaseViewModel.ShowToast(LanguageKey.General_ClickBackAgainToClose, false);
                // The reset runs off the UI thread after 2000 ms, so only a second press within
                // about two seconds finishes the activity.
                Task.Run(async () => {
                    await Task.Delay(2000);
                    _doubleBackToExitPressedOnce = false;
                });
            }
        }
        /// <summary>
        /// Opens the Mobile Ads ad inspector on the UI thread with no listener.
        /// </summary>
        private void Toolbar_LongClick(object sender, View.LongClickEventArgs e)
        {
            RunOnUiThread(() => MobileAds.OpenAdInspector(this.ApplicationContext, null));
        }
    }
}
