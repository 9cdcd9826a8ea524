/*
 * Activity that shows after-drink results as a line chart. When the view model raises
 * SetChartEvent, the handler picks which entries of ViewModel.Results to plot. Five or fewer are
 * plotted in full; longer lists are sampled through GetResults. Each chosen result becomes a
 * colored ChartEntry on the bound ChartView.
 */
using Android.Content.PM;
using Android.OS;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Microcharts.Droid;
using Microcharts;
using SkiaSharp;
using SkiaSharp.Views.Android;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class AfterDrinkResultActivity : BaseActivity<AfterDrinkResultViewModel>
    {
        #region GUI
        [BindView(Resource.Id.chartView)]
        ChartView chartView;
        #endregion

        #region Lifecycle
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityAfterDrinkResult);

            Cheeseknife.Bind(this);

            SetToolbar(GetTranslation(LanguageKey.Results_Title), true);

            ViewModel.SetChartEvent += SetChartEvent_Handler;
        }

        protected override void OnDestroy()
        {
            ViewModel.SetChartEvent -= SetChartEvent_Handler;

            base.OnDestroy();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Walks 1-based positions and keeps the first, the maximum's position, the last, and
        /// multiples of divider below Count - divider - 1. For example, 12 results with divider 3
        /// and the maximum at index 4 keep positions 1, 3, 5, 6 and 12, in that order.
        /// </summary>
        private List<ResultValueModel> GetResults(int divider, int maxResultIndex)
        {
            var list = new List<ResultValueModel>();

            for (int i = 1; i <= ViewModel.Results.Count; i++)
            {
                // Each position is tested once, so a point meeting several conditions is still
                // added only once. Because && binds tighter than ||, the three divider checks form
                // one alternative.
                if (i == 1 ||
                    i == maxResultIndex + 1 ||
                    i % divider == 0 && i >= divider && i < ViewModel.Results.Count - divider - 1 ||
                    i == ViewModel.Results.Count)
                {
                    list.Add(ViewModel.Results[i - 1]);
                }
            }

            return list;
        }
        #endregion

        #region Events

        private void SetChartEvent_Handler(object sender, EventArgs e)
        {
            if (ViewModel.Results == null || !ViewModel.Results.Any())
            {
                return;
            }

            var results = new List<ResultValueModel>();

            if (ViewModel.Results.Count <= 5)
            {
                results = ViewModel.Results;
            }
            else
            {
                // Takes the first result whose value equals the maximum. Max is recomputed for
                // every element checked.
                var maxResult = ViewModel.Results.FirstOrDefault(x => ViewModel.Results.Max(y => y.Value) == x.Value);

                var maxResultIndex = ViewModel.Results.IndexOf(maxResult);

                // The divider is about a quarter of the count. For example, 10 results give 2.5,
                // which Math.Round rounds to the even 2.
                results = GetResults((int)Math.Round(ViewModel.Results.Count / 4f), maxResultIndex);
            }

            // Point, label and value-label colors all come from each result's ProgressColor.
            var entries = results.Select(x => new ChartEntry((float)x.Value)
            {
                Color = x.ProgressColor.ToSKColor(),
                Label = x.TimeText,
                ValueLabel = x.ValueText,
                TextColor = x.ProgressColor.ToSKColor(),
                ValueLabelColor = x.ProgressColor.ToSKColor()
            });

            // A new chart replaces the previous one on every event.
            chartView.Chart = new LineChart()
            {
                Entries = entries,
                LabelTextSize = ViewModel.helperService.GetNativeSize(10),
                BackgroundColor = SKColors.Transparent,
            };
        }
        #endregion
    }
}
