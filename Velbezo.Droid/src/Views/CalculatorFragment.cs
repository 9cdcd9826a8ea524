/*
 * Fragment shown as a tab in MainActivity's tab layout. It holds two child tabs of its own, the
 * during-drink and after-drink calculators, paged through a ViewPager bound to its tab strip.
 */
using Android.Runtime;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Google.Android.Material.Tabs;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using System.Collections.Generic;

namespace Velbezo.Droid.Views
{
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabs, ViewPagerResourceId = Resource.Id.pager, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tabs, ViewPagerResourceId = Resource.Id.pager, FragmentHostViewType = typeof(MainActivity))]
    [Register("CalculatorFragment")]
    public class CalculatorFragment : BaseFragment<CalculatorViewModel>
    {
        [BindView(Resource.Id.pager)]
        AndroidX.ViewPager.Widget.ViewPager viewPager;

        [BindView(Resource.Id.tabs)]
        TabLayout tabLayout;

        protected override int FragmentId => Resource.Layout.FragmentCalculator;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            (Activity as MainActivity).SetToolbar(GetTranslation(LanguageKey.MainPage_Calculator), false);
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // The child fragment manager is used because these pages are nested inside this
            // fragment. Each page gets its view model from its MvxViewModelRequest.
            viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(Activity, ChildFragmentManager, new List<MvxViewPagerFragmentInfo>() {
                new MvxViewPagerFragmentInfo(GetTranslation(LanguageKey.CalculatorPage_DuringDrinkCalculator), string.Empty, typeof(DuringDrinkCalculatorFragment), new MvxViewModelRequest<DuringDrinkCalculatorViewModel>()),
                new MvxViewPagerFragmentInfo(GetTranslation(LanguageKey.CalculatorPage_AfterDrinkCalculator), string.Empty, typeof(AfterDrinkCalculatorFragment), new MvxViewModelRequest<AfterDrinkCalculatorViewModel>())
            });
            // A limit of 2 keeps both pages alive when switching tabs, so neither is recreated.
            viewPager.OffscreenPageLimit = 2;
            // Tab titles come from the adapter's page titles, which are the translated strings
            // above.
            tabLayout.SetupWithViewPager(viewPager);
            return view;
        }
    }
}
