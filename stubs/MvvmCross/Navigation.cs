// Stand-in for MvvmCross's navigation service and view presenter; written from the calls in
// Velbezo.Core and the example host.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>
    /// The host's part: shows a view model as a view would (ViewCreated, ViewAppearing,
    /// ViewAppeared) and closes it (ViewDestroy).
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(IMvxViewModel viewModel);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> WillNavigate;

        Task<bool> Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param = default, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Builds the view model through the IoC container, prepares it, starts Initialize, raises
    /// WillNavigate and hands the view model to the registered view presenter.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public event EventHandler<IMvxNavigateEventArgs> WillNavigate;

        public Task<bool> Navigate<TViewModel>(CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel), viewModel => { });
        }

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param = default, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
        {
            return Navigate(typeof(TViewModel), viewModel => ((IMvxViewModel<TParameter>)viewModel).Prepare(param));
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            return Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Close(viewModel);
        }

        private async Task<bool> Navigate(Type viewModelType, Action<IMvxViewModel> prepareWithParameter)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            viewModel.Prepare();
            prepareWithParameter(viewModel);
            var initialize = viewModel.Initialize();

            WillNavigate?.Invoke(this, new MvxNavigateEventArgs(viewModel));

            var shown = await Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Show(viewModel);
            await initialize;
            return shown;
        }
    }
}
