// Stand-in for MvvmCross's commands; written from the calls in Velbezo.Core and the example host.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxCommand
    {
        Task ExecuteAsync(T parameter);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// In this stub the result is always true and CanExecuteChanged subscriptions are dropped.
        /// MvvmCross commands take an optional canExecute predicate and raise CanExecuteChanged
        /// through RaiseCanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    public class MvxAsyncCommand : IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;

        public MvxAsyncCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public Task ExecuteAsync(object parameter = null) => _execute();
    }

    public class MvxAsyncCommand<T> : IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;

        public MvxAsyncCommand(Func<T, Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _ = ExecuteAsync((T)parameter);

        public Task ExecuteAsync(T parameter) => _execute(parameter);
    }
}
