/*
 * Adds a typed navigation parameter to the base view model. MvvmCross passes the parameter to
 * Prepare. A non-null parameter is stored, which raises a property change, and is then passed to
 * the SpecificPrepare hook that subclasses override. When state is saved, the stored parameter is
 * written to the bundle as JSON next to the concrete type name.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using MvvmCross;
using Velbezo.Core.Service;
using MvvmCross.Plugin.Messenger;

namespace Velbezo.Core.ViewModel
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter> where TParameter : class
    {
        private TParameter _parameter;

        protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }

        public TParameter Parameter
        {
            get { return _parameter; }
            set
            {
                _parameter = value;
                RaisePropertyChanged(() => Parameter);
            }
        }

        public void Prepare()
        {
            SpecificPrepare();
        }

        /// <summary>
        /// A null parameter is ignored: Parameter keeps its old value and neither SpecificPrepare
        /// overload runs.
        /// </summary>
        public void Prepare(TParameter parameter = null)
        {
            if (parameter != null)
            {
                Parameter = parameter;

                SpecificPrepare(parameter);
            }
        }

        public virtual void SpecificPrepare(TParameter parameter)
        {
        }

        public virtual void SpecificPrepare()
        {
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // A null Parameter writes no keys, so the bundle then holds only what the base class
            // saved.
            if (Parameter != null)
            {
                bundle.Data["ViewModelType"] = GetType().ToString();
                bundle.Data["Parameter"] = JsonConvert.SerializeObject(Parameter);
            }
        }

        protected async void RunAsyncTaskInVoid(Func<Task> myTask)
        {
            try
            {
                // Yielding first lets the caller continue before myTask starts. Exceptions are
                // logged instead of escaping this async void method, where nothing could catch
                // them.
                await Task.Yield();
                await myTask();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, ex.Message);
            }
        }
    }
}
