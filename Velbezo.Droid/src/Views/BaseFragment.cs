/*
 * Base for the app's MvvmCross fragments. Subclasses supply a layout id through FragmentId.
 * OnCreateView inflates that layout with binding support and fills the BindView fields, and
 * OnDestroyView resets those bindings. It also shares RecyclerView tuning and translation lookup,
 * which needs a BaseViewModel.
 */
using Acr.UserDialogs;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Java.Lang;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Velbezo.Droid.Views
{
    public abstract class BaseFragment : MvxFragment
    {
        protected abstract int FragmentId { get; }

        public string TAG => GetType().Name;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The base call's view is not used. This binding-aware inflation, with no parent,
            // supplies the returned view, and Cheeseknife binds the annotated fields from it.
            var fragment = this.BindingInflate(FragmentId, null);
            Cheeseknife.Bind(this, fragment);
            return fragment;
        }

        public override void OnDestroyView()
        {
            (ViewModel as BaseViewModel).logger.LogTrace("OnDestroyView", "Fragment", GetType().Name);
            base.OnDestroyView();
            // Reset after the base call so bound fields no longer point into the destroyed view.
            Cheeseknife.Reset(this);
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView)
        {
            recyclerView.HasFixedSize = true;
            recyclerView.SetItemViewCacheSize(20);
        }

        protected string GetTranslation(LanguageKey languageKey)
        {
            return (ViewModel as BaseViewModel).GetTranslation(languageKey);
        }
    }
}
