/*
 * Lists the selected alcohols under a translated toolbar with a back button. It inflates an
 * options menu whose delete-all item clears the list through the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Velbezo.Core.ViewModel;
using Velbezo.Data.Enums;
using CheeseBind;

namespace Velbezo.Droid.View
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop)]
    public class SelectedAlcoholsActivity : BaseActivity<SelectedAlcoholsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.selecteds_alcohols_activity);
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            Cheeseknife.Bind(this);
            
            SetToolbar(ViewModel.GetTranslation(LanguageKey.SelectedAlcohols), true);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Adds the selected_alcohols_menu items to the menu before the base call.
            MenuInflater.Inflate(Resource.Menu.selected_alcohols_menu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Delete-all is handled here and returns true to consume the tap. Any other item goes
            // to the base handler.
            if (id == Resource.Id.menu_delete_all)
            {
                ViewModel.DeleteAll();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
