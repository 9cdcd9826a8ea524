/*
 * Configures MvvmCross startup on Android for App. It sets which assemblies hold the view types,
 * the view presenter, custom binding targets, IoC singletons, value converters and Serilog
 * logging. The framework calls these overrides during setup. Analytics, helper, loader and
 * database services are registered in the first-chance step, and the popup service in the
 * last-chance step. Framework logging goes through the global Serilog logger that CreateLogFactory
 * configures.
 */
using System.Collections.Generic;
using Android.Content;
using Velbezo.Core;
using Velbezo.Core.Service;
using Velbezo.Droid.Converter;
using Velbezo.Droid.Service;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using Serilog;
using Serilog.Extensions.Logging;

namespace Velbezo.Droid
{
    public class Setup : MvxAndroidSetup<App>
    {
        protected override IEnumerable<System.Reflection.Assembly> AndroidViewAssemblies
        {
            get
            {
                // Copies the base assemblies into a new list on every get and adds the assemblies
                // of MvxRecyclerView and MvxAppCompatRadioGroup, so layouts can inflate those
                // widget types by name.
                var baseList = new List<System.Reflection.Assembly>(base.AndroidViewAssemblies);
                baseList.Add(typeof(MvxRecyclerView).Assembly);
                baseList.Add(typeof(MvxAppCompatRadioGroup).Assembly);
                return baseList;
            }
        }
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter gets the same extended assembly list, so it can find views in the
            // added assemblies too.
            return new MvxAndroidViewPresenter(AndroidViewAssemblies);
        }
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            // Lets layout bindings target a "TintColor" property on any ProgressBar, with
            // TintColorMvxTargetBinding doing the work.
            registry.RegisterCustomBindingFactory<Android.Widget.ProgressBar>("TintColor",
                           view => new TintColorMvxTargetBinding(view));
        }
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);
            // These instances are created right away and registered in the first-chance step, so
            // they can be resolved for the rest of initialization.
            Mvx.IoCProvider.RegisterSingleton<IFirebaseAnalyticsService>(new FirebaseAnalyticsService());
            Mvx.IoCProvider.RegisterSingleton<IHelperService>(new HelperService());
            Mvx.IoCProvider.RegisterSingleton<ILoaderService>(new LoaderService());
            Mvx.IoCProvider.RegisterSingleton<IDatabaseService>(new DatabaseService());
        }
        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeLastChance(iocProvider);
            // Registered only after the base last-chance initialization has run, unlike the
            // services above.
            Mvx.IoCProvider.RegisterSingleton<IPopupService>(new PopupService());
        }
        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);     
            // AddOrOverwrite replaces any converter already registered as "Language", so bindings
            // that use that name get MvxLanguageConverter.
            registry.AddOrOverwrite("Language", new MvxLanguageConverter());
        }
        protected override ILoggerProvider CreateLogProvider()
        {
            return new SerilogLoggerProvider();
        }
        protected override ILoggerFactory CreateLogFactory()
        {
            // Sets the global Serilog logger at Debug level with the Crashlytics sink; the logger
            // factory returned below writes through this global logger.
            Log.Logger = new LoggerConfiguration()
                            .MinimumLevel.Debug()
                            .WriteTo.Sink(new CrashlyticsLogger(null))
                            .CreateLogger();
            return new SerilogLoggerFactory();
        }
    }
}
