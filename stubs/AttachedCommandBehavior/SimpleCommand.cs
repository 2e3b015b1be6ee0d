// Stand-in for the AttachedCommandBehavior library's SimpleCommand (the library is not served by NuGet):
// an ICommand that runs the delegates its owner sets. Only the members the view models call.
using System;
using System.Windows.Input;

namespace AttachedCommandBehavior
{
    public class SimpleCommand : ICommand
    {
        /// <summary>Decides whether the command can run; none set means it always can.</summary>
        public Predicate<object> CanExecuteDelegate { get; set; }

        /// <summary>What the command does.</summary>
        public Action<object> ExecuteDelegate { get; set; }

        public bool CanExecute(object parameter)
        {
            return CanExecuteDelegate == null || CanExecuteDelegate(parameter);
        }

        public void Execute(object parameter)
        {
            ExecuteDelegate?.Invoke(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
