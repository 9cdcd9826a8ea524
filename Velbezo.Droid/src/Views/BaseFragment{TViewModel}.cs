/*
 * Gives fragments a strongly typed ViewModel property that casts the untyped base view model.
 */
using MvvmCross.ViewModels;

namespace Velbezo.Droid.Views
{
    public abstract class BaseFragment<TViewModel> : BaseFragment
        where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
