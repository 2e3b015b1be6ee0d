/*
 * Represents one file-operation button. It carries the operation, the pane it belongs to and a
 * display label, and exposes a command that passes the pane and operation to whatever delegate is
 * assigned to FileOperationHandler.
 */
using System.Windows.Input;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class FileOperationViewModel : ViewModel
    {
        private bool enabled;
        private readonly FileOperation operation;
        private BrowserPaneType paneType;
        /// <summary>
        /// Assigned from outside. While it is null, executing the command does nothing.
        /// </summary>
        public FileOperationDelegate FileOperationHandler;
        private string uiName;
        private ICommand command;

        public FileOperationViewModel(FileOperation fo, BrowserPaneType paneType, string uiName)
        {
            operation = fo;
            PaneType = paneType;
            UIName = uiName;

            Command = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnCommandExecute,
                CanExecuteDelegate = null
            };
        }

        public BrowserPaneType PaneType
        {
            get { return paneType; }
            private set { paneType = value; }
        }

        public FileOperation Operation
        {
            get { return operation; }
        }

        public string UIName
        {
            get { return uiName; }
            private set { uiName = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public ICommand Command
        {
            get { return command; }
            private set { command = value; }
        }

        /// <summary>
        /// Checks the enabled flag at execution time, because no CanExecute delegate is supplied,
        /// so a disabled operation is ignored even if its command is invoked. The handler is read
        /// into a local before the null check.
        /// </summary>
        private void ExecuteFileOperation(object parameter)
        {
            if (enabled)
            {
                var handler = FileOperationHandler;
                handler?.Invoke(PaneType, operation);
            }
        }

        private void OnCommandExecute(object parameter)
        {
            ExecuteFileOperation(parameter);
        }
    }
}
