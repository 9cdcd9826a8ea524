/*
 * Base for the app's MvvmCross fragments. A subclass supplies its layout through FragmentId.
 * OnCreateView inflates that layout with binding and binds the CheeseBind fields, and
 * OnDestroyView logs an analytics event and resets those fields. Shared helpers cover recycler
 * view tuning, menu icon tinting and translation. The generic subclass exposes ViewModel as its
 * concrete type.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Velbezo.Droid.View
{
    public abstract class BaseFragment : MvxFragment
    {
        protected abstract int FragmentId { get; }

        /// <summary>
        /// Progress colour in day mode and white in night mode, read fresh from the hosting
        /// activity on each get.
        /// </summary>
        public Color IconColor
        {
            get
            {
                if(!Core.SettingsService.IsNightMode)
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.progressColor));
                else
                    return new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.white));
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is discarded. The returned view is the binding-inflated FragmentId
            // layout, inflated without a parent.
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(FragmentId, null);
            Cheeseknife.Bind(this, view);

            return view;
        }

        public override void OnDestroyView()
        {
            // Requires the view model to derive from BaseViewModel. Otherwise the as-cast yields
            // null and the next line throws.
            var vm = ViewModel as BaseViewModel;
            vm.analyticsService.LogEvent("OnDestroyView", "Fragment", GetType().Name);

            base.OnDestroyView();
            // Runs after base.OnDestroyView, clearing the fields that Cheeseknife bound in
            // OnCreateView.
            Cheeseknife.Reset(this);
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView)
        {
            recyclerView.HasFixedSize = true;
            // Keeps up to 20 off-screen item views cached, so nearby items are not rebound when
            // scrolled back.
            recyclerView.SetItemViewCacheSize(20);
        }

        protected void UpdateMenuItemColor(IMenuItem menuItem, Color color)
        {
            // Android Q and later take a BlendModeColorFilter; older versions use the PorterDuff
            // overload. Both tint with source-atop, and a null menuItem is skipped.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                menuItem?.Icon.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
            }
            else
            {
                menuItem?.Icon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }
        }

        protected string GetTranslation(LanguageKey languageKey)
            => (ViewModel as BaseViewModel).GetTranslation(languageKey);
    }

    public abstract class BaseFragment<TViewModel>
        : BaseFragment where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
    {
        /// <summary>
        /// Hides the untyped ViewModel with a cast to TViewModel, backed by the same underlying
        /// value.
        /// </summary>
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
