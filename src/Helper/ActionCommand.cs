/*
 * Wraps a parameterless delegate as a WPF command: Execute ignores its parameter and runs the
 * delegate, and CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace ElbeVex.Helper
{
    public class ActionCommand : ICommand
    {
        private readonly Action _action;
        public ActionCommand(Action action)
        {
            _action = action;
        }
        public void Execute(object parameter)
        {
            _action();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

    }
}
