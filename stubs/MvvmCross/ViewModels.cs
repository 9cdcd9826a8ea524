// Stand-in for MvvmCross's view models, application, app start, bundle and observable collection;
// written from the calls in Velbezo.Core and the example host.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void Prepare();
        Task Initialize();
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// The lifecycle methods are called by navigation (Prepare, Initialize) and by the view
    /// presenter (ViewCreated to ViewDestroy).
    /// </summary>
    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            // The event is raised at once on the calling thread. MvvmCross by default passes
            // property changes to the main thread through its dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            Log = logFactory.CreateLogger(GetType().Name);
            NavigationService = navigationService;
        }

        protected ILogger Log { get; }

        protected IMvxNavigationService NavigationService { get; }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// The creatable classes of the application's own assembly.
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(typeof(IMvxAppStart), () => Mvx.IoCProvider.IoCConstruct(typeof(TMvxAppStart)));
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        /// <summary>
        /// The application argument is dropped here, so nothing of it runs before navigation.
        /// MvvmCross keeps it and runs the application's start-up before navigating to the first
        /// view model.
        /// </summary>
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        /// <summary>
        /// Returns once the first view model is shown.
        /// </summary>
        public void Start(object hint = null)
        {
            NavigateToFirstViewModel(hint).GetAwaiter().GetResult();
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }
}
