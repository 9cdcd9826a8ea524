/*
 * Shared base for the app's MvvmCross activities. OnCreate applies the theme before the base
 * creates views, initialises Xamarin.Essentials and applies the chosen language before subclasses
 * inflate their layouts. The toolbar's up arrow is routed to back navigation, which can be
 * switched to a press-twice-to-exit mode. Subclasses must assign toolbar before calling
 * SetToolbar, and members that use BaseViewModel need the view model to derive from BaseViewModel.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Velbezo.Droid.View
{
    public abstract class BaseActivity<T> : MvxActivity<T> where T : class, IMvxViewModel
    {
        /// <summary>
        /// Set by the first back press and cleared by a background task 2000 ms later.
        /// </summary>
        private bool _doubleBackToExitPressedOnce;

        /// <summary>
        /// Null when the view model is not a BaseViewModel, and the members that use it would then
        /// throw.
        /// </summary>
        public BaseViewModel BaseViewModel => ViewModel as BaseViewModel;

        /// <summary>
        /// Subclasses assign this before SetToolbar, which passes it to SetSupportActionBar.
        /// </summary>
        public AndroidX.AppCompat.Widget.Toolbar toolbar;

        /// <summary>
        /// When true, OnBackPressed goes to DoubleClickToClose instead of the default back
        /// behaviour.
        /// </summary>
        protected bool DoubleClickToBack { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is set before base.OnCreate so that it applies to the views created
            // afterwards.
            AndroidHelper.SetTheme(this);

            base.OnCreate(bundle);

            Platform.Init(this, bundle);
            // Runs before any subclass calls SetContentView, so translated resources resolve with
            // the chosen locale.
            UpdateLanguage();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var item_id = item.ItemId;
            // The toolbar up arrow counts as a back press, so DoubleClickToBack applies to it as
            // well.
            if (item_id == Android.Resource.Id.Home)
            {
                this.OnBackPressed();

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

        /// <summary>
        /// Hides the action bar's own title and stores the text in the view model's Title instead.
        /// </summary>
        public void SetToolbar(string title, bool isArrowVisible = false)
        {
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(isArrowVisible);

            // White in night mode, otherwise the primaryLight colour resource.
            var color = SettingsService.IsNightMode ? Color.White : new Color(ContextCompat.GetColor(this, Resource.Color.primaryLight));

            // API 29 and above use BlendModeColorFilter; older versions use the PorterDuff
            // overload. The null checks cover toolbars with no navigation or overflow icon.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                toolbar.NavigationIcon?.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
                toolbar.OverflowIcon?.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
            }
            else
            {
                toolbar.NavigationIcon?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                toolbar.OverflowIcon?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }

            SupportActionBar.SetDisplayShowTitleEnabled(false);

            BaseViewModel.Title = title;
        }

        public void UpdateLanguage()
        {
            // English when IsEnglishLanguage is set, otherwise a locale built from the stored
            // language code.
            var locale = SettingsService.IsEnglishLanguage ? Java.Util.Locale.English : new Java.Util.Locale(SettingsService.DefaultLanguage);

            var resources = Resources;
            var configuration = resources.Configuration;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                configuration.SetLocale(locale);
            }
            else
            {
                configuration.Locale = locale;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                CreateConfigurationContext(configuration);
            }

            // Writes the locale into this activity's resources, so resource lookups after this
            // call use it.
            resources.UpdateConfiguration(configuration, resources.DisplayMetrics);
        }

        public void HideSoftKeyboard()
        {
            // With nothing focused, there is no window token to hide the keyboard from.
            if (CurrentFocus == null)
            {
                return;
            }

            var inputMethodManager = GetSystemService(InputMethodService) as InputMethodManager;
            inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);

            CurrentFocus.ClearFocus();
        }

        /// <summary>
        /// A fixed size means adapter changes do not resize the RecyclerView itself. The cache
        /// keeps 20 off-screen item views, so scrolling back to them does not rebind.
        /// </summary>
        protected void OptimizeRecyclerView(RecyclerView recyclerView)
        {
            recyclerView.HasFixedSize = true;
            recyclerView.SetItemViewCacheSize(20);
        }

        protected string GetTranslation(LanguageKey languageKey)
        {
            return BaseViewModel.GetTranslation(languageKey);
        }

        /// <summary>
        /// Example: the first press sets the flag and shows a toast. A second press within 2000 ms
        /// finishes the activity. After that, the next press counts as a first press again.
        /// </summary>
        protected void DoubleClickToClose()
        {
            if (_doubleBackToExitPressedOnce)
            {
                Finish();

                return;
            }

            _doubleBackToExitPressedOnce = true;

            BaseViewModel.ShowToast(LanguageKey.PressBackAgainToClose);

            Task.Run(async () =>
            {
                await Task.Delay(2000);
                _doubleBackToExitPressedOnce = false;
            });
        }
    }
}
