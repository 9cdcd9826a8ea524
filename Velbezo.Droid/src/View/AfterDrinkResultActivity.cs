/*
 * Shows the after-drink results as a line chart. OnCreate sets the layout, binds views and sets
 * the toolbar, then calls InitChart. InitChart uses every result when there are five or fewer;
 * otherwise it takes a sample from GetResults. Each kept result becomes a Microcharts entry
 * coloured by its progress colour.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Microcharts;
using Microcharts.Droid;
using SkiaSharp.Views.Android;

namespace Velbezo.Droid.View
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop)]
    public class AfterDrinkResultActivity : BaseActivity<AfterDrinkResultViewModel>
    {
        [BindView(Resource.Id.chart)]
        ChartView chartView;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.results_screen_wrapper_activity);
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);
            SetToolbar(GetTranslation(LanguageKey.Result), true);

            InitChart();
        }

        /// <summary>
        /// Walks 1-based positions and keeps the first, the maximum (maxResultIndex + 1 is its
        /// 1-based position), the multiples of divider below Count - divider - 1, and the last, in
        /// their original order. Example: Count 12, divider 3, max at index 6 keeps positions 1, 3,
        /// 6, 7 and 12, because 9 fails 9 &lt; 8.
        /// </summary>
        private List<ResultValueModel> GetResults(int divider, int maxResultIndex)
        {
            var results = new List<ResultValueModel>();

            for (int i = 1; i <= ViewModel.Results.Count; i++)
            {
                if (i == 1 || i == maxResultIndex + 1 || (i % divider == 0 && i >= divider && i < ViewModel.Results.Count - divider - 1) || i == ViewModel.Results.Count)
                    results.Add(ViewModel.Results[i - 1]);
            }

            return results;
        }

        private void InitChart()
        {
            var results = new List<ResultValueModel>();

            int count = ViewModel.Results.Count;
            if (count <= 5)
            {
                results = ViewModel.Results;
            }
            else
            {
                // Picks the first result whose value equals the maximum. The Max scan is repeated
                // for each candidate.
                var maxResult = ViewModel.Results.FirstOrDefault(x => ViewModel.Results.Max(y => y.Value) == x.Value);
                int maxValueIndex = ViewModel.Results.IndexOf(maxResult);

                // The divider is a quarter of the count, rounded half to even by Math.Round: 12
                // gives 3, and 10 gives 2.5, which rounds to 2.
                results = GetResults((int)System.Math.Round(ViewModel.Results.Count / 4f), maxValueIndex);
            }

            var entries = results.Select(x => new ChartEntry((float)x.Value)
            {
                Color = x.ProgressColor.ToSKColor(),
                Label = x.TimeText,
                ValueLabel = x.ValueText,
                TextColor = x.ProgressColor.ToSKColor(),
                ValueLabelColor = x.ProgressColor.ToSKColor()
            });

            // The label size passes through helperService.GetNativeSize, so 10 is scaled for the
            // device rather than used as raw pixels.
            chartView.Chart = new LineChart
            {
                Entries = entries,
                LabelTextSize = ViewModel.helperService.GetNativeSize(10f),
                BackgroundColor = SkiaSharp.SKColors.Transparent,
            };
        }
    }
}
