using System;
using System.Windows.Input;

namespace PRIRORA.ViewModel.Helper
{
    /// <summary>
    /// An <see cref="ICommand"/> implementation that allows commands to be specified by simple delegates, i.e. 
    /// each command is specified at the time it is instantiated rather than by declaring a new class that implements 
    /// this interface, although that is also possible.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// The delegate which is called when the command is to be executed.
        /// </summary>
        private readonly Action<object> m_execute;

        /// <summary>
        /// The delegate which indicates if the command can currently be executed, or null if it always can.
        /// </summary>
        private readonly Predicate<object> m_canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">
        /// The delegate which is called when the command is to be executed. The argument is an opaque object.
        /// </param>
        /// <exception cref="System.ArgumentNullException">execute;
        /// The parameter was null.</exception>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">
        /// The delegate which is called when the command is to be executed. The argument is an opaque object.
        /// </param>
        /// <param name="canExecute">
        /// A delegate which indicates if the command can currently be executed.
        /// </param>
        /// <exception cref="System.ArgumentNullException">execute;
        /// The parameter was null.</exception>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Execute is required, while canExecute may be null, meaning the command is always
            // enabled.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Gets a value indicating whether the command can be executed.
        /// </summary>
        /// <param name="parameter">The command parameter, which is an opaque reference.</param>
        /// <returns>
        /// True if the command can be executed, false otherwise.
        /// </returns>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always executable.
            return m_canExecute == null || m_canExecute(parameter);
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // The handlers are forwarded to the WPF CommandManager, which holds them weakly, so
            // subscribers must keep their own reference alive.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Manually requests <see cref="CanExecuteChanged"/> to be raised because manually firing it
        /// is not possible.
        /// </summary>
        /// <remarks>
        /// See article at https://msdn.microsoft.com/en-us/library/ee819329(v=vs.100).aspx?f=255&MSPPError=-2147217396
        /// for details. (Section: RelayCommand: invalidating the query manually)
        /// </remarks>
        public void RaiseCanExecuteChanged()
        {
            // This asks WPF to requery every command and not only this one.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">The command parameter, which is an opaque reference.</param>
        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}
