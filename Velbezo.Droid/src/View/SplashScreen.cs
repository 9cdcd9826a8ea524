/*
 * Launcher activity that shows activity_screen while MvvmCross starts up. NoHistory keeps it off
 * the back stack. Its constructor syncs the stored language with the device language.
 */
using Android.App;
using Android.Content.PM;
using Velbezo.Core;
using Java.Util;
using MvvmCross.Platforms.Android.Views;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/SplashScreenTheme", MainLauncher = true, NoHistory = true, Icon = "@mipmap/ic_launcher",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen() : base(Resource.Layout.activity_screen)
        {
            // Example: stored "de" with device "fr" becomes "fr". Stored "de" with device "en"
            // stays "de". An empty stored value always takes the device language.
            if (string.IsNullOrEmpty(SettingsService.DefaultLanguage) ||
                (!string.IsNullOrEmpty(SettingsService.DefaultLanguage) &&
                SettingsService.DefaultLanguage != Locale.Default.Language &&
                Locale.Default.Language != "en"))
            {
                SettingsService.DefaultLanguage = Locale.Default.Language;
            }
        }
    }
}
