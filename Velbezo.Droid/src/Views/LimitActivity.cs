/*
 * Lists limits in a recycler view and filters them with a search field in the toolbar. The search
 * field exists only after OnCreateOptionsMenu has inflated the menu. Each text change is passed to
 * ViewModel.Search, and the back button first closes an open search and clears the filter. When
 * the view model raises HideKeyboardEvent, the soft keyboard is hidden. That subscription lasts
 * from OnCreate to OnDestroy.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using Velbezo.Droid.Views;
using CheeseBind;
using MvvmCross.DroidX.RecyclerView;
using System;
using static Velbezo.Core.ViewModel.HistoryViewModel;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance)]
    public class LimitActivity : BaseActivity<LimitViewModel>, SearchView.IOnQueryTextListener
    {

        /// <summary>
        /// Stays null until the options menu is created, so every use checks for null first.
        /// </summary>
        public SearchView? searchView;

        [BindView(Resource.Id.recycler_view)]
        MvxRecyclerView recyclerView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_limit);

            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.GetTranslation(LanguageKey.limit_titel), true);

            OptimizeRecyclerView(recyclerView);

            //Events
            ViewModel.HideKeyboardEvent += HideKeyboardEvent_Handler;
        }

        /// <summary>
        /// When the search field is open, back collapses it and resets the list. Only a second back
        /// leaves the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (searchView != null && !searchView.Iconified)
            {
                searchView.Iconified = true;
                // An empty query makes the view model show the full list again.
                ViewModel.Search(string.Empty);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnDestroy()
        {
            //Events
            ViewModel.HideKeyboardEvent -= HideKeyboardEvent_Handler;

            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.search_menu, menu);

            var searchItem = menu?.FindItem(Resource.Id.search);
            // The action view is a Java object, so it needs JavaCast to be used as the AppCompat
            // SearchView.
            searchView = searchItem?.ActionView.JavaCast<SearchView>();
            searchView?.SetOnQueryTextListener(this);

            if (searchView != null)
            {
                // The keyboard action is set to Done. Submitting does nothing extra, because
                // filtering already happens as the user types.
                searchView.ImeOptions = (int)ImeAction.Done;
            }

            // Night mode takes the light text color and day mode the dark one, so the text
            // contrasts with the toolbar.
            var color = SettingsService.IsNightMode
                ? new Color(ContextCompat.GetColor(this, Resource.Color.text_primary_light))
                : new Color(ContextCompat.GetColor(this, Resource.Color.text_primary_dark));

            // These inner views are looked up by the platform SearchView ids. Each one is tinted
            // only if the lookup found it.
            var text = (EditText?)searchView?.FindViewById(Resource.Id.search_src_text);
            if (text != null)
            {
                text.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(color));
                text.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(color));
            }

            var hideIcon = (ImageView?)searchView?.FindViewById(Resource.Id.search_button);
            if (hideIcon != null)
            {
                hideIcon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }

            var searchIcon = (ImageView?)searchView?.FindViewById(Resource.Id.search_close_btn);
            if (searchIcon != null)
            {
                searchIcon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public bool OnQueryTextChange(string newText)
        {
            ViewModel.Search(newText);

            // Returning false leaves the SearchView's default handling in place after the filter
            // is applied.
            return false;
        }

        public bool OnQueryTextSubmit(string newText)
        {
            return false;
        }

        #region Events
        private void HideKeyboardEvent_Handler(object? sender, EventArgs e)
        {
            HideSoftKeyboard();
        }
        #endregion
    }
}
