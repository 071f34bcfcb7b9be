// Stand-in for Prism 5 (Microsoft.Practices.Prism): only the members PelnoDor calls.
// DelegateCommand wraps an Action and a Func<bool> predicate as an ICommand.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        // Asks the predicate on every call: nothing is cached.
        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        // Runs the action; the returned task is already complete when the action returns.
        public Task Execute()
        {
            _executeMethod();
            return Task.FromResult<object>(null);
        }

        public void RaiseCanExecuteChanged()
        {
            CommandEvents.Raise(this, CanExecuteChanged, _context);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, parameter => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        public Task Execute(T parameter)
        {
            _executeMethod(parameter);
            return Task.FromResult<object>(null);
        }

        public void RaiseCanExecuteChanged()
        {
            CommandEvents.Raise(this, CanExecuteChanged, _context);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(Convert(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            Execute(Convert(parameter));
        }

        // A null parameter (no CommandParameter in the view) becomes default(T).
        private static T Convert(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    internal static class CommandEvents
    {
        // Raises CanExecuteChanged on the thread that created the command (the UI thread
        // in the program), so a view-model may call RaiseCanExecuteChanged from a worker.
        public static void Raise(object sender, EventHandler handler, SynchronizationContext context)
        {
            if (handler == null)
            {
                return;
            }

            if (context != null && context != SynchronizationContext.Current)
            {
                context.Post(state => handler(sender, EventArgs.Empty), null);
            }
            else
            {
                handler(sender, EventArgs.Empty);
            }
        }
    }
}
