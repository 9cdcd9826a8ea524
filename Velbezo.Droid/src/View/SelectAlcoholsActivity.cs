/*
 * Screen for picking alcohols through a search field with autocomplete and a recycler list.
 * Choosing a suggestion either adds a copy of it to SelectedAlcohols or, for the add-button entry,
 * opens the add-alcohol flow. Tapping the search field's end icon also opens that flow. The
 * item-click handler is attached in OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Velbezo.Core.Model;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;
using Google.Android.Material.TextField;
using MvvmCross.DroidX.RecyclerView;

namespace Velbezo.Droid.View
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop)]
    public class SelectAlcoholsActivity : BaseActivity<SelectAlcoholsViewModel>, Android.Views.View.IOnClickListener
    {
        [BindView(Resource.Id.recyclerView)]
        MvxRecyclerView recyclerView;
        [BindView(Resource.Id.tvAutocomplete)]
        AutoCompleteTextView autocompleteTextView;
        [BindView(Resource.Id.search_text_input_layout)]
        TextInputLayout textInputLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.select_alcohols_activity);
            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);
            SetToolbar(GetTranslation(LanguageKey.SelectAlcohols), true);

            OptimizeRecyclerView(recyclerView);

            autocompleteTextView.ItemClick += SearchAutocomplete_ItemClick;
            // The activity itself is the end-icon listener, so tapping the icon arrives in
            // OnClick.
            textInputLayout.SetEndIconOnClickListener(this);
        }

        protected override void OnDestroy()
        {
            autocompleteTextView.ItemClick -= SearchAutocomplete_ItemClick;
            base.OnDestroy();
        }

        public void OnClick(Android.Views.View v)
        {
            // The command runs only when CanExecute allows it.
            if (ViewModel.ShowAddAlcoholCommand.CanExecute())
                ViewModel.ShowAddAlcoholCommand.Execute();
        }

        private void SearchAutocomplete_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Reads the tapped suggestion from the adapter by position and casts it to the model.
            var alcohol = autocompleteTextView.Adapter.GetItem(e.Position).Cast<AfterDrinkAlcoholModel>();

            // The search text is cleared whatever kind of entry was picked.
            autocompleteTextView.Text = string.Empty;
            if (!alcohol.IsAddButton)
            {
                alcohol.SetAlcoholAmount();
                // SetAlcoholAmount runs on the suggestion first. A new model built from it is then
                // added, so the list gets its own entry.
                ViewModel.SelectedAlcohols.Add(new AfterDrinkAlcoholModel(alcohol, false));
            }
            else
            {
                // Unlike OnClick, this path executes the command without checking CanExecute.
                ViewModel.ShowAddAlcoholCommand.Execute();
            }

            // The keyboard is hidden after either outcome.
            HideSoftKeyboard();
        }
    }
}
