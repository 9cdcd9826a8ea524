/*
 * Activity where the user picks alcohols from an autocomplete search into a list. Choosing a
 * suggestion adds a new model to the view model's SelectedAlcohols. The special add entry and the
 * field's end icon both open the add-alcohol screen instead. When the view model raises
 * ShowAdEvent, an interstitial ad is shown if one is ready; otherwise ContinueCommand runs at
 * once.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Velbezo.Core;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Droid.Listeners;
using CheeseBind;
using Google.Android.Material.TextField;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Linq;

namespace Velbezo.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class SelectAlcoholsActivity : BaseActivity<SelectAlcoholsViewModel>, View.IOnClickListener
    {
        #region GUI
        [BindView(Resource.Id.autocompleteSearch)]
        AutoCompleteTextView autocompleteTextView;

        [BindView(Resource.Id.textField)]
        TextInputLayout textInputLayout;

        [BindView(Resource.Id.recyclerView)]
        MvxRecyclerView recyclerView;
        #endregion

        #region Lifecycle
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivitySelectAlcohols);

            Cheeseknife.Bind(this);

            SetToolbar(GetTranslation(LanguageKey.SelectAlcohols_Title), true);

            OptimizeRecyclerView(recyclerView);

            autocompleteTextView.ItemClick += SearchAutocomplete_ItemClick;
            // This activity is the end icon's click listener, handled in OnClick.
            textInputLayout.SetEndIconOnClickListener(this);

            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            // Runs on the calling thread and, unlike the add-or-update screen, leaves this
            // activity open.
            if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
            {
                ViewModel.ContinueCommand.Execute();
            }
        }

        protected override void OnDestroy()
        {
            autocompleteTextView.ItemClick -= SearchAutocomplete_ItemClick;

            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }
        #endregion

        #region Events

        public void OnClick(View v)
        {
            // CanExecute is checked first, so the icon does nothing while the command is disabled.
            if (ViewModel.ShowAddAlcoholCommand.CanExecute())
            {
                ViewModel.ShowAddAlcoholCommand.Execute();
            }
        }

        private void SearchAutocomplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter returns Java objects, so the item is cast back to the model with
            // ObjectTypeHelper.
            var item = ObjectTypeHelper.Cast<AfterDrinkAlcoholModel>(autocompleteTextView.Adapter.GetItem(e.Position));
            // The search text is cleared so the field is ready for the next pick.
            autocompleteTextView.Text = string.Empty;

            if (!item.IsAddButton)
            {                
                item.SetAlcoholAmount();
                // A new AfterDrinkAlcoholModel built from the suggestion is added, not the
                // suggestion itself.
                ViewModel.SelectedAlcohols.Add(new AfterDrinkAlcoholModel(item, false));
            }
            else
            {
                // The add entry runs the command without the CanExecute check used in OnClick.
                ViewModel.ShowAddAlcoholCommand.Execute();
            }

            HideSoftKeyboard();
        }
        #endregion
    }
}
