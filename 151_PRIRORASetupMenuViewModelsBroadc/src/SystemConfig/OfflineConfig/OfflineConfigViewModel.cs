/*
 * Backs the offline configuration screen, which exports and imports client configuration files
 * through a dual pane file browser. The constructor builds the child view models and wires them
 * together: client scope changes reach the export and import view models and the file tree filter,
 * and directory changes in the left browser refresh the export file name validation. Export and
 * import requests become assigner commands that list one file path per selected client data type,
 * built from the left browser's current directory. Display updates from the assigner pass last
 * import details, client file extensions and file browser state back into the children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OfflineConfig;

using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;

using SetupMenu.ViewModels.Broadcast;

using PRIRORA.TempestUtils;
using PRIRORA.TalbeVik;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public class OfflineConfigViewModel : FileBrowserAssignerViewModel, ILoadsInAssignerScope, IHandlesOfflineConfigRequests
    {
        #region Member variables

        private DualPaneFileBrowserViewModel _fileBrowser;
        private ExportConfigViewModel _exportConfig;
        private ImportConfigViewModel _importConfig;
        private ClientScopeButtonsViewModel _clientScopeButtons;
        private LastImportFilesInformationViewModel _lastImportInfo;

        #endregion // Member variables

        #region Construction
        public OfflineConfigViewModel() : base()
        {
            // The file browser and the scope change subscription below share this one filter
            // instance, so a new scope changes which nodes the tree shows.
            ClientDataTypeNodeFilter fileSystemTreeNodeFilter = new ClientDataTypeNodeFilter();
            string fileNameOrPathIllegalCharacters = SystemFilePaths.FilePathIllegalChars;

            // C# evaluates these arguments left to right, so FileBrowser is assigned before
            // ImportConfig reads FileBrowser.LeftFileBrowser.
            AddChildren(FileBrowser = new DualPaneFileBrowserViewModel(this, new OfflineConfigFsNodeViewModelCreator(), fileNameOrPathIllegalCharacters, fileSystemTreeNodeFilter),
                        ExportConfig = new ExportConfigViewModel(this),
                        ImportConfig = new ImportConfigViewModel(this, FileBrowser.LeftFileBrowser),
                        ClientScopeButtons = new ClientScopeButtonsViewModel(),
                        LastImportInfo = new LastImportFilesInformationViewModel()
                        );
            ClientScopeButtons.ClientScopeChanged += ExportConfig.OnClientScopeChanged;
            ClientScopeButtons.ClientScopeChanged += ImportConfig.OnClientScopeChanged;
            ClientScopeButtons.ClientScopeChanged += fileSystemTreeNodeFilter.OnClientScopeChanged;
            FileBrowser.LeftFileBrowser.CurrentDirContentsChanged += UpdateExportFileNameFilter;
            // Runs after the three subscriptions so each listener receives the starting client
            // scope; if it ran earlier, the event would have no handlers.
            ClientScopeButtons.UpdateSelections();
        }

        #endregion // Construction

        #region Properties

        public DualPaneFileBrowserViewModel FileBrowser
        {
            get
            {
                return _fileBrowser;
            }
            private set
            {
                _fileBrowser = value;
            }
        }

        public ExportConfigViewModel ExportConfig
        {
            get
            {
                return _exportConfig;
            }
            private set
            {
                _exportConfig = value;
            }
        }

        public ImportConfigViewModel ImportConfig
        {
            get
            {
                return _importConfig;
            }
            private set
            {
                _importConfig = value;
            }
        }

        public ClientScopeButtonsViewModel ClientScopeButtons
        {
            get
            {
                return _clientScopeButtons;
            }
            private set
            {
                _clientScopeButtons = value;
            }
        }

        public LastImportFilesInformationViewModel LastImportInfo
        {
            get
            {
                return _lastImportInfo;
            }
            private set
            {
                _lastImportInfo = value;
            }
        }

        #endregion // Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Registers this view model with the assigner scope under the name
            // OfflineConfigSetupControl.
            assignerScope.BuildAssignerControls(
            new Dictionary<IBuildsAssignerControl, string>
            {
                { this, "OfflineConfigSetupControl" }
            });
        }
        #endregion // ILoadsInAssignerScope Members

        #region IHandlesOfflineConfigRequests Members

        void IHandlesOfflineConfigRequests.DoOfflineConfigExport(IEnumerable<ClientDataType> selection, string destinationPath)
        {
            // Any exception from building the command data or sending it is traced as an error and
            // swallowed, so the caller sees no failure.
            try
            {
                var ev = new ExportValueEventArgs { ExportCmdDatas = CreateCmdData(selection, destinationPath) };
                SendAssignerCommand(ev);
            }
            catch (Exception ex)
            {
                AssignerControlBuilderViewModel.Trace.TraceEvent(TraceEventType.Error, 0,
                    "DoOfflineConfigExport threw {0}", ex);
            }
        }

        /// <summary>
        /// Follows the same steps as export and differs only in the event args type; sourcePath is
        /// combined with the left browser's current directory, just like a file name.
        /// </summary>
        void IHandlesOfflineConfigRequests.DoOfflineConfigImport(IEnumerable<ClientDataType> selection, string sourcePath)
        {
            try
            {
                var ev = new ImportValueEventArgs { ImportCmdDatas = CreateCmdData(selection, sourcePath) };
                SendAssignerCommand(ev);
            }
            catch (Exception ex)
            {
                AssignerControlBuilderViewModel.Trace.TraceEvent(TraceEventType.Error, 0,
                    "DoOfflineConfigImport threw {0}", ex);
            }
        }

        #endregion // IHandlesOfflineConfigRequests Members

        #region Other methods
        public void OnDriveSpaceChanged(object o, EventArgs e)
        {
            // Other event args types are ignored; a drive space update goes to the disk browsers
            // of both panes.
            DriveSpaceInfoValueEventArgs driveSpaceUpdate = e as DriveSpaceInfoValueEventArgs;
            if (driveSpaceUpdate != null)
            {
                this.FileBrowser.LeftFileBrowser.DiskBrowser.UpdateDiskSpace(driveSpaceUpdate);
                this.FileBrowser.RightFileBrowser.DiskBrowser.UpdateDiskSpace(driveSpaceUpdate);
            }
        }

        /// <summary>
        /// The two type checks are independent, so each recognised kind of display args updates its
        /// own children and anything else is ignored.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            OfflineConfigBrowserEventArgs offlineConfigBrowserEvent = e as OfflineConfigBrowserEventArgs;
            if (offlineConfigBrowserEvent != null)
            {
                LastImportInfo.SetLastImportFileInfo(offlineConfigBrowserEvent.LastImportData);
                ExportConfig.SetClientFileExtensions(offlineConfigBrowserEvent.ClientTypeFileExtensions);
            }

            FileNavigatorAssignerArgs fileNavigatorAssignerArgs = e as FileNavigatorAssignerArgs;
            if (fileNavigatorAssignerArgs != null)
            {
                this.FileBrowser.Update(fileNavigatorAssignerArgs);
            }
        }

        protected override void SendAssignerCommand(ValueEventArgs arg)
        {
            // We don't want to send FileNavigatorAssignerArgs if the file browser
            // is disabled
            if (FileBrowser.Enabled)
            {
                // When the browser is disabled the command is dropped without notice, including
                // the export and import requests built from CreateCmdData.
                EventAssignerControl.Send(arg);
            }
        }

        private List<OfflineConfigCmdData> CreateCmdData(IEnumerable<ClientDataType> selection, string fileName)
        {
            // Example: with current directory configs and fileName show1, every entry gets
            // configs\show1 on Windows; Path.Combine returns fileName unchanged when it is already
            // rooted.
            string filePath = Path.Combine(FileBrowser.LeftFileBrowser.CurrentDirectoryNode.Path, fileName);

            List<OfflineConfigCmdData> cmdData = new List<OfflineConfigCmdData>();

            // An empty selection gives an empty list, which the callers still send.
            foreach (ClientDataType dataType in selection)
            {
                cmdData.Add(new OfflineConfigCmdData { DataType = dataType, FilePath = filePath });
            }

            return cmdData;
        }

        private void UpdateExportFileNameFilter(object sender, EventArgs e)
        {
            // Uses the unfiltered contents so the export name check also sees files that the
            // current filter hides.
            ExportConfig.ExportFileNameValidatationRule.ParentDirContents = FileBrowser.LeftFileBrowser.CurrentUnfilteredDirContents;
            ExportConfig.ExportFileNameValidatationRule.ParentDirectory = FileBrowser.LeftFileBrowser.CurrentDirectoryNode;
        }

        #endregion // Other methods
    }
}
