using System;
using System.Windows.Input;

namespace UIZeroTouch.ViewModels
{
    /// <summary>
    /// A command that can always run, doing the action it is built with.
    /// </summary>
    public class CommandBase : ICommand
    {
        private readonly Action<object> _execute;

        public event EventHandler CanExecuteChanged;

        public CommandBase(Action execute) : this(parameter => execute())
        {
        }

        public CommandBase(Action<object> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
