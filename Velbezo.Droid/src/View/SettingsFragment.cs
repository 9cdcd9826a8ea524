/*
 * Settings tab fragment that reacts to three view-model events while the fragment exists.
 * Night-mode and language changes set Constants.SHOW_SETTINGS and recreate the host activity; the
 * language change first publishes the new locale tag. The ads-personalisation event asks the
 * host's ads service to load a consent form. Becoming visible updates the host's toolbar title and
 * bottom navigation selection.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Content.Res;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Google.Android.Material.BottomNavigation;
using Java.Util;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Velbezo.Droid.View
{
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, FragmentHostViewType = typeof(MainActivity))]
    [Register("SettingsFragment")]
    public class SettingsFragment : BaseFragment<SettingsViewModel>
    {
        protected override int FragmentId => Resource.Layout.settings_view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Each subscription is removed in OnDestroy; keep the two lists matched.
            ViewModel.NightModeChangeEvent += NightModeChangeEvent_Handler;
            ViewModel.AdsPersonalizationEvent += AdsPersonalizationEvent_Handler;
            ViewModel.EnglishLanguageChangeEvent += EnglishLanguageChangeEvent_Handler;
        }

        public override void OnDestroy()
        {
            ViewModel.NightModeChangeEvent -= NightModeChangeEvent_Handler;
            ViewModel.AdsPersonalizationEvent -= AdsPersonalizationEvent_Handler;
            ViewModel.EnglishLanguageChangeEvent -= EnglishLanguageChangeEvent_Handler;

            base.OnDestroy();
        }

        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;

                if (value)
                {
                    ((MainActivity)Activity).SetToolbar(GetTranslation(LanguageKey.SETTINGS), false);

                    ((MainActivity)Activity).bottomNavigation.SelectedItemId = Resource.Id.navigation_settings;
                }
            }
        }

        private void NightModeChangeEvent_Handler(object sender, System.EventArgs e)
        {
            // The flag is set before Recreate so it is already true when the rebuilt activity
            // starts.
            Constants.SHOW_SETTINGS = true;
            Activity.Recreate();
        }

        private void AdsPersonalizationEvent_Handler(object sender, System.EventArgs e)
        {
            (Activity as MainActivity).AdsService.LoadConsentForm();
        }

        private void EnglishLanguageChangeEvent_Handler(object sender, System.EventArgs e)
        {
            // This picks English when that setting is on, otherwise a locale built from the
            // default language. ToLanguageTag gives its BCP 47 form, such as "en" for
            // Locale.English.
            var locale = SettingsService.IsEnglishLanguage ? Locale.English : new Locale(Core.SettingsService.DefaultLanguage);
            ViewModel.messenger.Publish(new LanguageChangedMessage(
                this,
                locale.ToLanguageTag()));

            // This keeps the same flag-then-recreate order as the night-mode handler, after the
            // message has been published.
            Constants.SHOW_SETTINGS = true;
            Activity.Recreate();
        }
    }
}
