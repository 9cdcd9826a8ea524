/*
 * Shows a result's details in a recycler view under a toolbar titled with the translated result
 * label, with the back arrow shown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Common;
using CheeseBind;
using MvvmCross.DroidX.RecyclerView;
using Google.Android.Material.Card;
using static Velbezo.Core.ViewModel.ResultDetailsViewModel;
using AndroidX.Fragment.App;
using Android.Runtime;
using Java.Lang;
using MvvmCross.Commands;
using AndroidX.ViewPager.Widget;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class ResultDetailsActivity : BaseActivity<ResultDetailsViewModel>
    {
        [BindView(Resource.Id.recycler_view)]
        MvxRecyclerView recyclerView;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_result_details);

            Cheeseknife.Bind(this);

            SetToolbar(GetTranslation(LanguageKey.result), true);

            // The recycler view is bound by Cheeseknife in the line above and then passed to the
            // base class helper.
            OptimizeRecyclerView(recyclerView);
        }
    }
}
