/*
 * Starts the MvvmCross core. Initialize registers the services, the text provider and both
 * repositories in the IoC container. It then makes sure the SQLite tables exist and, while the
 * alcohol table is empty, fills them from the bundled alcohol JSON. The database service is
 * resolved only after the bulk registration, and its file path is then shared with the
 * repositories. AppStart picks the first screen from a saved settings flag.
 */
using Velbezo.Core.Localization;
using Velbezo.Core.Service;
using Velbezo.Core.ViewModel;
using Velbezo.Data;
using Velbezo.Data.Entity;
using Velbezo.Data.Repository;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velbezo.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Every creatable type in this assembly whose name ends in Service is bound to its
            // interfaces as a lazy singleton, created on first resolve.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            RegisterCustomAppStart<AppStart>();

            // With the English flag set, the provider is forced to en-GB; the empty string leaves
            // the provider's culture as it is.
            var culture = (SettingsService.IsEnglishLanguage ? "en-GB" : string.Empty);
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(new
                MyResxTextProvider(AppResources.ResourceManager, culture));

            // The repositories share one async connection over the database service's file, so they
            // must be registered after that service resolves.
            var databaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();
            var connection = new SQLite.SQLiteAsyncConnection(databaseService.Connection.DatabasePath);
            Mvx.IoCProvider.RegisterSingleton<IAlcoholTypeRepository>(new AlcoholTypeRepository(connection));
            Mvx.IoCProvider.RegisterSingleton<IAlcoholRepository>(new AlcoholRepository(connection));

            // Runs after the repositories are registered and uses the service's own synchronous
            // connection, not the shared async one.
            CreateTables(databaseService);
        }

        private void CreateTables(IDatabaseService databaseService)
        {
            databaseService.Connection.CreateTable<AlcoholTypeEntity>();
            databaseService.Connection.CreateTable<AlcoholEntity>();

            // inserts data from .json
            if (databaseService.Connection.Table<AlcoholEntity>().Count() == 0)
            {
                foreach (var alcoholType in Common.GetAlcoholTypes())
                {
                    // The type gets its fresh GUID before its alcohols are inserted, because each
                    // alcohol copies this Id as its AlcoholTypeId.
                    alcoholType.Id = Guid.NewGuid(); // sets primary key
                    databaseService.Connection.Insert(alcoholType);

                    foreach(var alcohol in alcoholType.Alcohols)
                    {
                        alcohol.Id = Guid.NewGuid(); // sets primary key
                        alcohol.AlcoholTypeId = alcoholType.Id;
                        alcohol.Icon = alcoholType.Icon;
                        alcohol.AlcoholType = alcoholType.AlcoholType;
                        databaseService.Connection.Insert(alcohol);
                    }
                }
            }
        }
    }

    public class AppStart : MvxAppStart
    {
        public AppStart(IMvxApplication app, IMvxNavigationService mvxNavigationService)
            : base(app, mvxNavigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {          
            // While the IsAppInitialized setting reads false, every start opens the privacy screen
            // instead of the main one.
            if(!SettingsService.IsAppInitialized)
            {
                return NavigationService.Navigate<PrivacyViewModel>();
            }

            return NavigationService.Navigate<MainViewModel>();
        }
    }
}
