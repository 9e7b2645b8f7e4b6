/*
 * Adapts an action and an optional predicate to ICommand for WPF binding: controls call
 * CanExecute, run Execute, and ask again only when RaiseCanExecuteChanged fires.
 */
using System;
using System.Windows.Input;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// A command that runs a delegate; RaiseCanExecuteChanged tells bound controls to ask
    /// CanExecute again.
    /// </summary>
    public class DSDelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public DSDelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled; the same parameter reaches both
            // delegates.
            return _canExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // Nothing hooks this event to CommandManager, so a change of state reaches controls
            // only through this call.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
