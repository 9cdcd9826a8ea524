/*
 * Prepares the result list for display from the navigation parameter. Prepare filters the items
 * and sets each value's progress relative to MaxBacValue before the view binds Results.
 */
using System;
using System.Linq;
using Velbezo.Core.Model;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Velbezo.Core.ViewModel
{
	public class ResultDetailsViewModel : BaseViewModel,
		IMvxViewModel<ResultDetailsModel>
	{
		MvxObservableCollection<ResultModel> _results;

		public ResultDetailsViewModel(
			ILoggerFactory logProvider,
			IMvxNavigationService navigationService)
			: base(logProvider, navigationService)
		{
		}
		public void Prepare(ResultDetailsModel parameter)
		{
			//Keep only the values when the results hold a single date header
			if (parameter.Results.Where(x => x is ResultDateModel).Count() == 1)
			{
				// This keeps only ResultValueModel items, so the single date header and any other
				// item types are dropped.
				parameter.Results = parameter.Results.Where(x => x is ResultValueModel).ToList();
			}

			//Init Progress Widths
			for (int i = 0; i < parameter.Results.Count; ++i)
			{
				// Only value items get a progress width; other items become null through the cast
				// and are skipped.
				var item = parameter.Results[i] as ResultValueModel;
				item?.SetProgress(parameter.MaxBacValue);
			}
			Results = new MvxObservableCollection<ResultModel>(parameter.Results);
		}

		public MvxObservableCollection<ResultModel> Results
		{
			get => _results;
			set => SetProperty(ref _results, value);
		}
	}
}
