// Command for async handlers: it stays disabled while its task runs.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Presentation.Commands
{
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;
        private bool isRunning;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => !isRunning && (canExecute == null || canExecute());

        public async void Execute(object parameter)
        {
            if (!CanExecute(parameter)) return;
            isRunning = true;
            RaiseCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                isRunning = false;
                RaiseCanExecuteChanged();
            }
        }

        public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
    }
}
