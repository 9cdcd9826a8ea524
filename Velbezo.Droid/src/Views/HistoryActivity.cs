/*
 * Opens the history screen with its layout and a toolbar titled from a string resource, with the
 * back arrow shown.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Velbezo.Core.ViewModel;
using Velbezo.Droid.Views;
using CheeseBind;
using Google.Android.Material.FloatingActionButton;
using MvvmCross.DroidX.RecyclerView;
using System;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class HistoryActivity : BaseActivity<HistoryViewModel>
    {
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_history);

            // Binding runs after SetContentView, because the views must be inflated before they
            // can be bound.
            Cheeseknife.Bind(this);

            SetToolbar(GetString(Resource.String.history_titel), true);
        }
    }
}
