/*
 * Shows the drinking results as a line chart inside a card that is hidden when there is nothing to
 * plot. The view model raises RefreshChartEvent; the handler then thins the results with
 * GetResults, builds one chart entry per kept result and hides the loading indicator. The
 * subscription is added in OnCreateView and removed in OnDestroyView, so the handler runs only
 * while the fragment's views exist.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Velbezo.Core.Model;
using CheeseBind;
using Google.Android.Material.Card;
using Java.Util;
using Microcharts;
using Microcharts.Droid;
using MvvmCross.DroidX.RecyclerView;
using SkiaSharp;
using SkiaSharp.Views.Android;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbezo.Droid.Views
{
    [Register("DuringDrinkCalculatorFragment")]
    public class DuringDrinkCalculatorFragment : BaseFragment<Core.ViewModel.DuringDrinkCalculatorViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_duringdrinkcalculator;

        [BindView(Resource.Id.chart_view)]
        ChartView chartView;
        [BindView(Resource.Id.chart_card_view)]
        MaterialCardView chartCardView;

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Events
            ViewModel.RefreshChartEvent += RefreshChartEvent_Handler;

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            // Events
            ViewModel.RefreshChartEvent -= RefreshChartEvent_Handler;

            base.OnDestroyView();
        }

        #region Events

        private void RefreshChartEvent_Handler(object? sender, EventArgs e)
        {
            // Everything runs on the UI thread, because the handler changes views and may be
            // called from any thread.
            Activity.RunOnUiThread(() =>
            {
                var results = GetResults();

                // With no results the whole card is collapsed instead of showing an empty chart.
                chartCardView.Visibility = results.Any() ? ViewStates.Visible : ViewStates.Gone;

                // Each point, its labels and its text take the result's progress color. The value
                // label has two decimals and a dot separator, so 1,25 in a comma culture shows as
                // 1.25.
                var entries = results.Select(x => new ChartEntry((float)x.Value) { Color = x.ProgressColor.ToSKColor(), Label = x.Date.ToShortTimeString(), ValueLabel = x.Value.ToString("0.00").Replace(",", "."), TextColor = x.ProgressColor.ToSKColor(), ValueLabelColor = x.ProgressColor.ToSKColor() });
                // A zero TimeSpan for AnimationDuration makes the chart appear without animation
                // on each refresh.
                chartView.Chart = new LineChart() { Entries = entries, LabelTextSize = ViewModel.helperService.GetNativeSize(10), BackgroundColor = SKColors.Transparent, AnimationDuration = new System.TimeSpan() };

                ViewModel.loaderService.HideLoading();
            });
        }

        /// <summary>
        /// Keeps the first highest value and the last value, and roughly every third point on each
        /// side of the peak. With 7 results before the peak the step is 2, so indices 0, 2, 4 and 6
        /// are kept. Any exception inside the sampling is swallowed, and the points gathered so far
        /// are returned.
        /// </summary>
        private List<ResultValueModel> GetResults()
        {
            var result = new List<ResultValueModel>();

            if (!ViewModel.Results.Any())
            {
                return result;
            }

            try
            {
                // Picks the first result whose value equals the maximum, so with a tied peak the
                // earliest one wins.
                var maxResult = ViewModel.Results.FirstOrDefault(x => ViewModel.Results.Max(y => y.Value) == x.Value);
                var maxResultIndex = ViewModel.Results.IndexOf(maxResult);

                // Holds only the points before the peak. The peak itself starts the ending part.
                var startingResult = ViewModel.Results.GetRange(0, maxResultIndex).ToList();
                var stepSize = startingResult.Count / 3;

                for (int i = 0; i < startingResult.Count; i++)
                {
                    // A step of zero means fewer than three points, and then every point is kept.
                    if (stepSize == 0 || i % stepSize == 0)
                    {
                        result.Add(startingResult[i]);
                    }
                }

                // Index 0 of this part is the peak, and 0 % step is always 0, so the peak is
                // always plotted.
                var endingResult = ViewModel.Results.Skip(maxResultIndex).ToList();
                stepSize = endingResult.Count / 3;

                for (int i = 0; i < endingResult.Count; i++)
                {
                    if (stepSize == 0 || i % stepSize == 0)
                    {
                        result.Add(endingResult[i]);
                    }
                }

                // Adds the final point if sampling skipped it. With 8 ending points the step is 2
                // and indices 0, 2, 4 and 6 are kept, so index 7 is added here.
                if (!result.Contains(endingResult.Last()))
                {
                    result.Add(endingResult.Last());
                }
            }
            catch
            {
            }

            return result;
        }
        #endregion
    }
}
