/*
 * Fragment for the manage-alcohols tab. It lists alcohols in a recycler view with
 * swipe-to-dismiss, offers add and filter menu items, and reacts to two view-model events. A
 * deletion event shows an indefinite snackbar whose undo action restores the removed item. An ad
 * event shows the host activity's interstitial or continues without it. Becoming the visible tab
 * updates the host's toolbar and bottom navigation, bumps a view counter and requests an ad load.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core;
using Velbezo.Core.Services;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Listeners;
using Velbezo.Extensions;
using CheeseBind;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Snackbar;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Velbezo.Droid.View
{
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, FragmentHostViewType = typeof(MainActivity))]
    [Register("ManageAlcoholsFragment")]
    public class ManageAlcoholsFragment : BaseFragment<ManageAlcoholsViewModel>
    {
        /// <summary>
        /// This casts the host activity. It is null when the fragment is detached and throws
        /// InvalidCastException under any other host type.
        /// </summary>
        public MainActivity MainActivity
        {
            get
            {
                return (MainActivity)Activity;
            }
        }

        protected override int FragmentId => Resource.Layout.manage_alcohols_view;

        [BindView(Resource.Id.mvxRecyclerView)]
        private MvxRecyclerView recyclerView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;

            // These are subscribed in OnCreate and removed in OnDestroy, so the handlers live as
            // long as the fragment, not just its view.
            ViewModel.DeleteAlcoholEvent += DeleteAlcoholEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // The recycler view is configured only after base.OnCreateView has returned the
            // inflated view.
            OptimizeRecyclerView(recyclerView);

            var swipeToDismissCallback = new SwipeToDismissTouchHelperCallback();

            var swipeToDismissAdapter = new ItemTouchHelper(swipeToDismissCallback);
            // Attaching the helper is what enables the swipe gestures, defined by the callback, on
            // this list.
            swipeToDismissAdapter.AttachToRecyclerView(recyclerView);
                        
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.manage_alcohols_view_menu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the item as handled. Any other item falls through to the base
            // class.
            switch (item.ItemId)
            {
                case Resource.Id.options_menu_manage_alcohols_add_alcohol:
                    ViewModel.AddAlcohol();
                    return true;

                case Resource.Id.options_menu_manage_alcohols_filter:
                    ViewModel.FilterList();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroy()
        {
            ViewModel.DeleteAlcoholEvent -= DeleteAlcoholEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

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
                    MainActivity.SetToolbar(GetTranslation(LanguageKey.MANAGE_ALCOHOLS), false);

                    MainActivity.bottomNavigation.SelectedItemId = Resource.Id.navigation_manage_alcohols;

                    // The counter goes up each time the tab becomes visible, before the ad load is
                    // requested.
                    SettingsService.ManageAlcoholsViewAppearedCount += 1;
                    this.MainActivity.LoadInterstitialAd();
                }
            }
        }

        private void DeleteAlcoholEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                // The view model passes the removed item's name as the sender, so the cast expects
                // a string. LengthIndefinite keeps the snackbar up until it is dismissed or its
                // undo action is tapped.
                ViewModel.ShowSnackbar(MainActivity.coordinatorLayout, $"{GetTranslation(LanguageKey.NAME)} - {(string)sender}",
                    Snackbar.LengthIndefinite, LanguageKey.UNDO, async () => await ViewModel.RestoreRemovedItem());
            });
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.analyticsService.LogEvent(nameof(ShowAdEvent_Handler));
                    // This is the same ad flow as the calculator tab, but with a callback built
                    // for this fragment. Without a loaded ad, or after logging any exception,
                    // ViewModel.Continue runs so the flow goes on.
                    if (this.MainActivity.interstitialAd != null)
                    {
                        this.MainActivity.interstitialAd.FullScreenContentCallback = new FullScreenManageAlcoholsContentCallback(this);
                        this.MainActivity.interstitialAd.Show(this.Activity);
                    }
                    else
                    {
                        ViewModel.Continue();
                    }
                }
                catch (Exception ex)
                {
                    ViewModel.analyticsService.LogError(ex.Message);
                    ViewModel.Continue();
                }
            });
        }
    }
}
