/*
 * Calculator tab fragment that charts the view model's results and decides whether to show an
 * interstitial ad. The view model raises RefreshChartEvent and ShowAdEvent. The handlers are
 * subscribed while the view exists and post their work to the UI thread. There the chart is
 * rebuilt from a thinned list of results, or the host's ad is shown with ViewModel.Continue as the
 * fallback. Becoming the visible tab updates the host's toolbar and bottom navigation, bumps a
 * view counter and asks the host to load an ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Core.Model;
using Velbezo.Extensions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using SkiaSharp.Views.Android;
using CheeseBind;
using Google.Android.Material.Card;
using Microcharts;
using Google.Android.Material.BottomNavigation;
using Android.Gms.Ads;
using Velbezo.Droid.Listeners;
using Android.App;
using Velbezo.Droid.Extensions;
using Microcharts.Droid;

namespace Velbezo.Droid.View
{
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, ActivityHostViewModelType = typeof(MainViewModel))]
    [MvxTabLayoutPresentationAttribute(TabLayoutResourceId = Resource.Id.tab_layout, ViewPagerResourceId = Resource.Id.viewpager, FragmentHostViewType = typeof(MainActivity))]
    [Register("DuringDrinkCalculatorFragment")]
    public class DuringDrinkCalculatorFragment : BaseFragment<DuringDrinkCalculatorViewModel>
    {
        /// <summary>
        /// This is a direct cast of the host activity. It is null while the fragment is detached,
        /// and it throws InvalidCastException under any other host type.
        /// </summary>
        public MainActivity MainActivity
        {
            get
            {
                return (MainActivity)Activity;
            }
        }

        protected override int FragmentId => Resource.Layout.during_drink_view;

        [BindView(Resource.Id.chartView)]
        private ChartView chartView;

        [BindView(Resource.Id.chartCardView)]
        private MaterialCardView chartCardView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MainActivity.SetToolbar(GetTranslation(LanguageKey.POSSIBLE_DRUNKNESS), false);

            // These subscriptions are paired with removals in OnDestroyView. Keep them symmetric,
            // otherwise a re-created view adds a second handler and each event fires twice.
            ViewModel.RefreshChartEvent += RefreshChartEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;

            HasOptionsMenu = true;

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            ViewModel.RefreshChartEvent -= RefreshChartEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroyView();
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

                // Activity is null before the fragment is attached, and MainActivity would then be
                // null too.
                if (value && Activity != null)
                {
                    MainActivity.SetToolbar(GetTranslation(LanguageKey.POSSIBLE_DRUNKNESS), false);

                    MainActivity.bottomNavigation.SelectedItemId = Resource.Id.navigation_calculator;

                    SettingsService.DuringDrinkCalculatorViewAppearedCount += 1;
                    this.MainActivity.LoadInterstitialAd();
                }
            }
        }

        private void RefreshChartEvent_Handler(object sender, EventArgs e)
        {
            // Android views may only be touched on the UI thread, so the chart work is posted
            // there.
            Activity.RunOnUiThread(() =>
            {
                // Set chart
                var results = GetResults();

                // Hide chart
                chartCardView.Visibility = results.Any() ? ViewStates.Visible : ViewStates.Gone;

                // Each point takes its colour from its result. The value label has two decimals
                // with any comma turned into a dot, so 1.5 under a comma-decimal culture becomes
                // "1,50" and then shows as "1.50".
                var entries = results.Select(x => new ChartEntry((float)x.Value)
                {
                    Color = x.ProgressColor.ToSKColor(),
                    Label = x.Date.ToShortTimeString(),
                    ValueLabel = $"{x.Value.ToString("0.00").Replace(",", ".")}",
                    TextColor = x.ProgressColor.ToSKColor(),
                    ValueLabelColor = x.ProgressColor.ToSKColor(),
                });

                chartView.Chart = new LineChart
                {
                    Entries = entries,
                    LabelTextSize = ViewModel.helperService.GetNativeSize(10),
                    BackgroundColor = SkiaSharp.SKColors.Transparent,
                    AnimationDuration = TimeSpan.FromSeconds(0)
                };
            });
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                try
                {
                    ViewModel.analyticsService.LogEvent(nameof(ShowAdEvent_Handler));
                    // With no ad loaded, the flow continues straight away. When an ad is shown,
                    // the callback object is given this fragment.
                    if (this.MainActivity.interstitialAd != null)
                    {
                        this.MainActivity.interstitialAd.FullScreenContentCallback = new FullScreenDuringDrinkContentCallback(this);
                        this.MainActivity.interstitialAd.Show(this.Activity);
                    }
                    else
                    {
                        ViewModel.Continue();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while showing the ad is logged, and the flow still continues, so
                    // an ad error does not leave it waiting.
                    ViewModel.analyticsService.LogError(ex.Message);
                    ViewModel.Continue();
                }
            });
        }
    
        /// <summary>
        /// Thins the results for plotting. It finds the first result with the highest Value, keeps
        /// about every third point before it and about every third from it onward, and always ends
        /// with the final result. For 10 results peaking at index 4, before has 4 items (interval
        /// 1, all kept) and after has 6 (interval 2, keeping indices 4, 6 and 8), then 9 is
        /// appended, giving 0,1,2,3,4,6,8,9.
        /// </summary>
        private List<ResultValueModel> GetResults()
        {
            var entries = new List<ResultValueModel>();
            if (!ViewModel.Results.Any())
            {
                return entries;
            }

            try
            {
                var currentResult = ViewModel.Results.FirstOrDefault(x => ViewModel.Results.Max(y=>y.Value) == x.Value);
                var index = ViewModel.Results.IndexOf(currentResult);
                var before = ViewModel.Results.GetRange(0, index).ToList();
                var interval = before.Count / 3;
                for (int i = 0; i < before.Count; i++)
                {
                    // A list shorter than three gives an interval of 0, which keeps every item and
                    // also avoids a modulo by zero.
                    if (interval == 0 || i % interval == 0)
                    {
                        entries.Add(before[i]);
                    }
                }

                // Skip starts at the peak itself, and i = 0 always passes the test, so the peak is
                // always plotted.
                var after = ViewModel.Results.Skip(index).ToList();
                interval = after.Count / 3;
                for (int i = 0; i < after.Count; i++)
                {
                    if (interval == 0 || i % interval == 0)
                    {
                        entries.Add(after[i]);
                    }
                }
                if (!entries.Contains(after.Last()))
                {
                    entries.Add(after.Last());
                }

            }
            catch
            {
            }

            // If anything throws, whatever was collected before the exception is returned.
            return entries;
        }
    }
}
