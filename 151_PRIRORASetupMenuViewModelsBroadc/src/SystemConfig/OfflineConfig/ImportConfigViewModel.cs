/*
 * Enables an import command only while the file browser's first highlighted node is a file, then
 * hands the highlighted node's name and the selected client data type to the offline config
 * handler. The browser event drives ImportCmdEnabled, and the client type comes from
 * OnClientScopeChanged. Until that method is called, the type is the enum's default value. Labels
 * and warning visibility switch between an import and a load wording, based on a mode flag read
 * once at construction.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public class ImportConfigViewModel : UIFramework.ViewModel
    {
        private readonly IHandlesOfflineConfigRequests handler;
        private readonly FileBrowserViewModel fileBrowser;
        /// <summary>
        /// True in development mode or when not running on a console. It never changes after
        /// construction, so the label properties need no change notifications.
        /// </summary>
        private readonly bool isOfflineMode = UtilsLib.ProcessUtil.IsInDevelopmentMode || !PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole;

        ClientDataType clientDataType;
        private bool importCmdEnabled;
        private ICommand importCommand;

        public ImportConfigViewModel(IHandlesOfflineConfigRequests handler, FileBrowserViewModel fileBrowser)
        {
            this.handler = handler;
            this.fileBrowser = fileBrowser;
            this.fileBrowser.BrowserHighlightNodesChanged += OnBrowserHighlightNodesChanged;
            CreateCommands();
        }

        
        public string ImportCommandName { get { return isOfflineMode ? "Import" : "Load"; } }
        public Visibility ConsoleWarningsVisibility { get { return isOfflineMode ? Visibility.Visible : Visibility.Collapsed; } }
        public string OfflineConfigHeaderName { get { return isOfflineMode ? "Config     Import/Export" : "Config        Load/Export"; } }

        
        public bool ImportCmdEnabled
        {
            get { return importCmdEnabled; }
            set
            {
                // Only a real change raises the notification, so repeated highlight events with
                // the same result stay silent.
                if (importCmdEnabled != value)
                {
                    importCmdEnabled = value;
                    OnPropertyChanged("ImportCmdEnabled");
                }
            }
        }

        
        public ICommand ImportCommand
        {
            get { return importCommand; }
            private set { importCommand = value; }
        }


        public void OnClientScopeChanged(object sender, ClientDataTypeEventArgs e) 
        {
            clientDataType = e.DataType;
        }

        private void CreateCommands()
        {
            ImportCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnImportCommand
            };
        }

        private void DoImport()
        {
            if (ImportCmdEnabled)
            {
                // Reads CurrentHighlightedNode at call time; the guard relies on the last
                // highlight event having seen a file.
                handler.DoOfflineConfigImport(new List<ClientDataType> { clientDataType }, fileBrowser.CurrentHighlightedNode.Name);
            }
        }

        private void OnBrowserHighlightNodesChanged(BrowserPaneType paneType, IEnumerable<FileSystemNodeViewModel> nodes)
        {
            var firstNode = nodes.FirstOrDefault();
            // An empty highlight set, or a directory as the first node, disables the command.
            // Later nodes are ignored.
            ImportCmdEnabled = firstNode != null && firstNode.IsFile;
        }

        private void OnImportCommand(object parameter)
        {
            DoImport();
        }
    }
}
