/*
 * Shows result details in a recycler view, with a translated toolbar title and a back button.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using MvvmCross.DroidX.RecyclerView;
using CheeseBind;

namespace Velbezo.Droid.View
{

    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop)]
    public class ResultDetailsActivity : BaseActivity<ResultDetailsViewModel>
    {
        [BindView(Resource.Id.recyclerView)]
        MvxRecyclerView recyclerView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout is set before the toolbar lookup and Cheeseknife.Bind, so that the views
            // they look for exist.
            SetContentView(Resource.Layout.result_details_activity);
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);
            SetToolbar(GetTranslation(LanguageKey.ResultDetails), true);

            OptimizeRecyclerView(recyclerView);
        }
    }
}
