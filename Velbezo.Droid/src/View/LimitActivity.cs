/*
 * Shows the limits list in a RecyclerView with a search box in the toolbar. Each text change is
 * passed to ViewModel.Search. While the search box is open, a back press collapses it and clears
 * the filter before normal back navigation applies. The view model's events close the activity or
 * hide the keyboard; both handlers are attached in OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Velbezo.Core;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using MvvmCross.DroidX.RecyclerView;
using System;

namespace Velbezo.Droid.View
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class LimitActivity : BaseActivity<LimitViewModel>, AndroidX.AppCompat.Widget.SearchView.IOnQueryTextListener
    {
        /// <summary>
        /// Null until OnCreateOptionsMenu inflates the menu, which is why OnBackPressed checks it.
        /// </summary>
        public AndroidX.AppCompat.Widget.SearchView searchView;

        [BindView(Resource.Id.limitsRecyclerView)]
        private MvxRecyclerView recyclerView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_limit);

            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.Limits), true);

            OptimizeRecyclerView(recyclerView);

            // Both subscriptions are undone in OnDestroy.
            ViewModel.FinishActivityEvent += FinishActivityEvent_Handler;
            ViewModel.HideKeyboardEvent += HideKeyboardEvent_Handler;
        }

        public override void OnBackPressed()
        {
            // An open search box takes the back press. Searching with an empty string brings back
            // the unfiltered list.
            if (searchView != null && !searchView.Iconified)
            {
                searchView.Iconified = true;

                ViewModel.Search(string.Empty);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnDestroy()
        {
            ViewModel.FinishActivityEvent -= FinishActivityEvent_Handler;
            ViewModel.HideKeyboardEvent -= HideKeyboardEvent_Handler;

            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_search, menu);

            var searchItem = menu.FindItem(Resource.Id.searchBar);
            // JavaCast is needed because the action view arrives as a generic Java view.
            searchView = searchItem.ActionView.JavaCast<AndroidX.AppCompat.Widget.SearchView>();

            searchView.SetOnQueryTextListener(this);
            // The keyboard's action key shows Done instead of a search action.
            searchView.ImeOptions = (int)ImeAction.Done;

            // cardTextNightMode in night mode, otherwise appTextColor. The same colour is used for
            // the text, hint and both icons.
            Color iconColor = SettingsService.IsNightMode ? new Color(ContextCompat.GetColor(this, Resource.Color.cardTextNightMode)) : new Color(ContextCompat.GetColor(this, Resource.Color.appTextColor));

            // These are SearchView's internal child ids; each lookup is null-checked before
            // styling.
            EditText textBox = (EditText)searchView.FindViewById(Resource.Id.search_src_text);
            if (textBox != null)
            {
                textBox.SetTextColor(ColorStateList.ValueOf(iconColor));
                textBox.SetHintTextColor(ColorStateList.ValueOf(iconColor));
            }

            ImageView searchIcon = (ImageView)searchView.FindViewById(Resource.Id.search_mag_icon);
            if (searchIcon != null)
            {
                searchIcon.SetColorFilter(iconColor, PorterDuff.Mode.SrcAtop);
            }

            ImageView closeIcon = (ImageView)searchView.FindViewById(Resource.Id.search_close_btn);
            if (closeIcon != null)
            {
                closeIcon.SetColorFilter(iconColor, PorterDuff.Mode.SrcAtop);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Filters on every keystroke. Returning false leaves SearchView's default handling in
        /// place.
        /// </summary>
        public bool OnQueryTextChange(string newText)
        {
            ViewModel.Search(newText);

            return false;
        }

        /// <summary>
        /// Nothing extra happens on submit, because filtering already ran on each change.
        /// </summary>
        public bool OnQueryTextSubmit(string newText)
        {
            return false;
        }

        private void HideKeyboardEvent_Handler(object sender, EventArgs e)
        {
            HideSoftKeyboard();
        }

        private void FinishActivityEvent_Handler(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
