/*
 * Abstract base view model that gathers file operation view models and routes their operations to
 * one handler in a subclass. Each registered view model is keyed by operation and pane, and its
 * FileOperationHandler event is wired to the abstract FileOperationHandler.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.GUIUtils.HelperClasses;

namespace PRIRORA.UIFramework.FileBrowser
{
    public abstract class BrowserOperationsViewModel : ViewModel
    {
        protected static readonly SeverityTraceSource Trace = new GuiSeverityTraceSource("BrowserOperationsVM");

        /// <summary>
        /// Keys join the operation and pane type names, so one view model is allowed per operation
        /// per pane.
        /// </summary>
        private readonly Dictionary<string, FileOperationViewModel> fileOpVmSet =
            new Dictionary<string, FileOperationViewModel>();

        private bool enabled = false;

        public bool Enabled
        {
            get 
            {
                return enabled;
            }
            set
            {
                // Change notification fires only when the value actually changes.
                if (value != enabled)
                {
                    enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        protected BrowserOperationsViewModel()
        {
        }

        protected abstract void OnFileBrowserSubDirChange(BrowserPaneType browserPane, String newNodePath);

        protected abstract void OnSelectedDiskChange(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm);

        protected abstract void FileOperationHandler(BrowserPaneType browserPane, FileOperation fo);

        protected void RegisterFileOperation(FileOperationViewModel vm)
        {
            // Dictionary.Add throws on a duplicate key, so registering the same operation for the
            // same pane twice fails here, before the handler is attached.
            this.fileOpVmSet.Add(vm.Operation.ToString() + vm.PaneType.ToString(), vm);
            // The event is bound to the overriding method of the subclass.
            vm.FileOperationHandler += new FileOperationDelegate(this.FileOperationHandler); 
        }
    }
}
