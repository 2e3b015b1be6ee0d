/*
 * Drives a two-pane file browser in which the items checked in the left pane are the sources for
 * rename, copy, move, delete and read-only changes, and the right pane supplies the copy or move
 * destination. The constructor builds both panes and five operation button models, subscribes to
 * their events, and sets up an edit-mode toggle command. Each user action becomes a request on the
 * injected command handler, and new directory listings for both panes are pushed in through
 * Update. Edit mode, which gates the operation buttons, is available only while no inhibitor token
 * is held. Every change to the checked set or to edit mode recomputes which buttons are enabled.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class DualPaneFileBrowserViewModel : BrowserOperationsViewModel
    {
        #region Fields

        /// <summary>
        /// Gates all five operation buttons; change it only through EditModeEnabled so that button
        /// state, the change handler and bindings stay in step.
        /// </summary>
        private bool editModeEnabled;
        private FileBrowserViewModel leftFileBrowser;
        private FileBrowserViewModel rightFileBrowser;
        private FileOperationViewModel rename;
        private FileOperationViewModel copy;
        private FileOperationViewModel move;
        private FileOperationViewModel delete;
        private FileOperationViewModel toggleReadOnly;
        /// <summary>
        /// Keys of callers currently blocking edit mode. Because it is a set, adding the same key
        /// twice still needs only one removal to clear it.
        /// </summary>
        private readonly HashSet<string> editInhibitorTokens = new HashSet<string>();
        private bool editModeAvailable;
        private string renameStr;
        /// <summary>
        /// Called with the new value after each real change of EditModeEnabled, once button
        /// availability has already been recomputed.
        /// </summary>
        public EditModeEnabledChangeDelegate EditModeEnabledChangeHandler;
        /// <summary>
        /// Handed to both panes at the end of Initialize.
        /// </summary>
        private readonly string extraInvalidPathNameChars;
        private readonly IFileSystemCommandHandler commandHandler;
        private ICommand editModeCommand;
        private readonly FsNodeViewModelCreator nodeCreator;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the collaborators before Initialize runs, because Initialize passes
        /// extraInvalidPathNameChars to the panes. The persistence flags and config keys are
        /// forwarded to their own pane.
        /// </summary>
        public DualPaneFileBrowserViewModel(IFileSystemCommandHandler cmdHandler, FsNodeViewModelCreator nodeCreator,
                                                string extraInvalidPathNameChars, IFileSystemTreeNodeFilter filter = null,
                                                bool leftPanelSortingPersisted = false, string leftPanelCfgKey = "",
                                                bool rightPanelSortingPersisted = false, string rightPanelCfgKey = "")
        {
            commandHandler = cmdHandler;
            this.nodeCreator = nodeCreator;
            this.extraInvalidPathNameChars = extraInvalidPathNameChars;

            Initialize(filter, leftPanelSortingPersisted, leftPanelCfgKey,
                rightPanelSortingPersisted, rightPanelCfgKey);
        }

        private void Initialize(IFileSystemTreeNodeFilter filter, bool leftPanelSortingPersisted, string leftPanelCfgKey, bool rightPanelSortingPersisted, string rightPanelCfgKey)
        {
            // Both panes must exist before the event wiring and before EditModeAvailable is set,
            // because those steps read their members.
            AddChildren(new ViewModel[]
            {
                LeftFileBrowser = new FileBrowserViewModel(BrowserPaneType.Left, leftPanelSortingPersisted, leftPanelCfgKey),
                RightFileBrowser = new FileBrowserViewModel(BrowserPaneType.Right, rightPanelSortingPersisted, rightPanelCfgKey)
            });

            // The filter is applied to the left pane only; when it is null, neither pane gets one.
            if (filter != null)
            {
                LeftFileBrowser.SetNodeFilter(filter);
            }

            // Initialize file operation button view models and define their user display text
            //
            AddChildren(new ViewModel[]
            {
                Rename = new FileOperationViewModel(FileOperation.Rename, BrowserPaneType.Left, "Rename"),
                Copy = new FileOperationViewModel(FileOperation.Copy, BrowserPaneType.Left, "Copy"),
                Move = new FileOperationViewModel(FileOperation.Move, BrowserPaneType.Left, "Move"),
                Delete = new FileOperationViewModel(FileOperation.Delete, BrowserPaneType.Left, "Delete"),
                ToggleReadOnly = new FileOperationViewModel(FileOperation.ToggleReadOnly, BrowserPaneType.Left, "Read Only"),              
            });

            // Runs after both AddChildren calls because it subscribes to the panes and registers
            // every operation button, which all have to be non-null by then.
            RegisterEventHandlers();
            InitializeEditModeCommand();

            // The field starts false, so this raises a change notification. Edit mode itself stays
            // off until it is toggled.
            EditModeAvailable = true;

            LeftFileBrowser.SetExtraInvalidChars(extraInvalidPathNameChars);
            RightFileBrowser.SetExtraInvalidChars(extraInvalidPathNameChars);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the view model for file browser (left pane).
        /// </summary>
        /// <value>The left file browser.</value>
        public FileBrowserViewModel LeftFileBrowser
        {
            get { return leftFileBrowser; }
            private set { leftFileBrowser = value; }
        }

        /// <summary>
        /// Gets or sets the view model for file browser (right pane).
        /// </summary>
        /// <value>The right file browser.</value>
        public FileBrowserViewModel RightFileBrowser
        {
            get { return rightFileBrowser; }
            private set { rightFileBrowser = value; }
        }

        /// <summary>
        /// Gets or sets the rename command view model.
        /// </summary>
        /// <value>
        /// The rename.
        /// </value>
        public FileOperationViewModel Rename
        {
            get { return rename; }
            private set { rename = value; }
        }

        /// <summary>
        /// Gets or sets the copy command view model.
        /// </summary>
        /// <value>
        /// The copy.
        /// </value>
        public FileOperationViewModel Copy
        {
            get { return copy; }
            private set { copy = value; }
        }

        /// <summary>
        /// Gets or sets the move command view model.
        /// </summary>
        /// <value>
        /// The move.
        /// </value>
        public FileOperationViewModel Move
        {
            get { return move; }
            private set { move = value; }
        }

        /// <summary>
        /// Gets or sets the delete command view model.
        /// </summary>
        /// <value>
        /// The delete.
        /// </value>
        public FileOperationViewModel Delete
        {
            get { return delete; }
            private set { delete = value; }
        }

        /// <summary>
        /// Gets or sets the toggle read only command view model.
        /// </summary>
        /// <value>
        /// The toggle read only.
        /// </value>
        public FileOperationViewModel ToggleReadOnly
        {
            get { return toggleReadOnly; }
            private set { toggleReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [edit mode enabled].
        /// </summary>
        /// <value><c>true</c> if [edit mode enabled]; otherwise, <c>false</c>.</value>
        public bool EditModeEnabled
        {
            get { return editModeEnabled; }
            set
            {
                // Repeated assignments of the same value do nothing, so the handler and bindings
                // fire only on real changes.
                if (editModeEnabled != value)
                {
                    editModeEnabled = value;
                    // Check-all in the left pane is offered only while in edit mode.
                    LeftFileBrowser.IsAllCheckedAvailable = editModeEnabled;

                    // Recomputed before the handler and the notification run, so both see button
                    // states that match the new mode.
                    UpdateEditCommandsAvailability();

                    var handler = EditModeEnabledChangeHandler;
                    if (handler != null)
                    {
                        handler(editModeEnabled);
                    }

                    OnPropertyChanged("EditModeEnabled");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the [edit mode is available].
        /// Used to disable the edit button until the current file drive / directory view has been set.
        /// </summary>
        /// <value><c>true</c> if [edit mode available]; otherwise, <c>false</c>.</value>
        public bool EditModeAvailable
        {
            get { return editModeAvailable; }
            private set
            {
                if (editModeAvailable != value)
                {
                    editModeAvailable = value;

                    OnPropertyChanged("EditModeAvailable");

                    // Turning availability off forces edit mode off through its setter, which also
                    // disables every operation button. Turning it on leaves edit mode as it was.
                    if (!editModeAvailable)
                    {
                        // Cannot be in edit mode when not available to be in edit mode.
                        EditModeEnabled = false;
                    }
                }
            }
        }

        public string RenameStr
        {
            get
            {
                return renameStr;
            }
            set
            {
                // Assigning an equal string raises no notification.
                if (renameStr == value)
                    return;

                renameStr = value;
                OnPropertyChanged("RenameStr");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes a new listing for both panes. When the browser is disabled, only Enabled changes
        /// and the panes keep their old content. The left pane gets selectable node view models so
        /// that its items can be checked; the right pane gets plain ones.
        /// </summary>
        public void Update(FileNavigatorAssignerArgs e)
        {
            Enabled = e.BrowserIsEnabled;

            if (Enabled)
            {
                LeftFileBrowser.Update(nodeCreator.MakeSelectableFsNodeViewModel(e.LhsBrowseDir),
                                            nodeCreator.MakeSelectableFsNodeVms(e.LhsDirItems));
                RightFileBrowser.Update(nodeCreator.MakeFsNodeViewModel(e.RhsBrowseDir),
                                             nodeCreator.MakeFsNodeVms(e.RhsDirItems));

                // Each side's disk list is rebuilt from its available drives together with that
                // side's current browse directory.
                LeftFileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableLhsDrives, e.LhsBrowseDir));
                RightFileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableRhsDrives, e.RhsBrowseDir));
            }
        }

        /// <summary>
        /// Sets each button's Enabled flag from edit mode and the left pane's checked items, then
        /// refreshes RenameStr. Example in edit mode: two writable files checked enable Move, Copy,
        /// Delete and Read Only but not Rename; one read-only file enables only Copy and Read Only;
        /// a checked directory disables Read Only. With nothing checked, or with edit mode off, all
        /// five are disabled.
        /// </summary>
        public void UpdateEditCommandsAvailability()
        {
            // Copied into a list once, so the Any, All, Count and First calls below all read the
            // same snapshot.
            var checkedNodes = LeftFileBrowser.CurrentCheckedItems.ToList();
            var anyChecked = checkedNodes.Any();
            // All returns true on an empty list, so anyChecked is what keeps these flags false
            // when nothing is checked.
            var allCheckedIsFile = anyChecked && checkedNodes.All(n => n.IsFile);
            var allCheckedIsWritable = anyChecked && checkedNodes.All(n => !n.IsReadOnly);

            var checkedIsSingleWritable = checkedNodes.Count == 1 && !checkedNodes.First().IsReadOnly;

            Move.Enabled = editModeEnabled && allCheckedIsWritable;
            Copy.Enabled = editModeEnabled && anyChecked;
            Delete.Enabled = editModeEnabled && allCheckedIsWritable;
            Rename.Enabled = editModeEnabled && checkedIsSingleWritable;
            ToggleReadOnly.Enabled = editModeEnabled && allCheckedIsFile;

            // Rename is enabled only when exactly one item is checked, so First below always finds
            // an item.
            if (Rename.Enabled)
            {
                // Prevent setting the Rename string to null because the
                // textbox's binding doesn't reset to the default value
                // even if the Styles set the default value.
                var isDisplayNameAvailable = !string.IsNullOrWhiteSpace(checkedNodes.First().Metadata.FileDisplayName);

                // Prefers the metadata display name and falls back to the node's own display name
                // when that is null, empty or whitespace.
                RenameStr = isDisplayNameAvailable
                    ? checkedNodes.First().Metadata.FileDisplayName
                    : checkedNodes.First().DisplayName;
            }
            else
            {
                // Cleared whenever Rename is unavailable.
                RenameStr = "";
            }
        }

        /// <summary>
        /// Sets the edit inhibitor token. The Edit button will be disabled as long as any of the
        /// inhibitor tokens are still in place.
        /// </summary>
        /// <value>The edit inhibitor token key.</value>
        public void SetEditInhibitorToken(string token, bool inhibit)
        {
            // Example: adding "a" and then "b" makes edit mode unavailable; removing "a" keeps it
            // unavailable; removing "b" makes it available again. Removing a token that was never
            // added changes nothing, but availability is still re-evaluated.
            if (inhibit)
            {
                editInhibitorTokens.Add(token);
            }
            else
            {
                editInhibitorTokens.Remove(token);
            }

            EditModeAvailable = editInhibitorTokens.Count == 0;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Forwards the navigation request together with the pane that raised it; no pane state
        /// changes here.
        /// </summary>
        protected override void OnFileBrowserSubDirChange(BrowserPaneType browserPane, string newNodePath)
        {
            commandHandler.DescendDirectory(browserPane, newNodePath);
        }

        /// <summary>
        /// Subscribed for the left pane only. The arguments are ignored, and the state is read back
        /// from the left pane instead.
        /// </summary>
        protected void OnBrowserSelectionChange(BrowserPaneType browserPane, IEnumerable<FileSystemNodeViewModel> nodes)
        {
            UpdateEditCommandsAvailability();
        }

        protected override void OnSelectedDiskChange(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm)
        {
            commandHandler.SelectDisk(browserPane, dvm.SystemPath);
        }

        /// <summary>
        /// Every request is ignored while the browser is disabled. Operations not listed in the
        /// switch do nothing.
        /// </summary>
        protected override void FileOperationHandler(BrowserPaneType browserPane, FileOperation fileOp)
        {
            if (!Enabled)
            {
                return;
            }

            switch (fileOp)
            {
                case FileOperation.Copy:
                    CopyOrMoveFiles(false);
                    break;
                case FileOperation.ToggleReadOnly:
                    ToggleReadOnlyAttribute();
                    break;
                case FileOperation.Move:
                    CopyOrMoveFiles(true);
                    break;
                case FileOperation.MakeNewDir:
                    MakeNewDirectory(browserPane);
                    break;
                case FileOperation.GoToParentDir:
                    // Going to the parent directory needs no selection and is passed straight to
                    // the command handler.
                    commandHandler.AscendDirectory(browserPane);
                    break;
                case FileOperation.Delete:
                    DeleteFiles();
                    break;
                case FileOperation.Rename:
                    RenameFile();
                    break;
            }
        }

        #endregion

        #region FileOperationRequestHandlers

        private void DeleteFiles()
        {
            // Sources always come from the left pane's checked items. An empty selection only
            // produces a trace warning.
            var checkedPaths = LeftFileBrowser.CurrentCheckedItems.Select(n => n.Path).ToList();
            if (checkedPaths.Any())
            {
                commandHandler.Delete(BrowserPaneType.Left, checkedPaths);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "DeleteFiles: bad path selections.");
            }
        }

        private void CopyOrMoveFiles(bool isMove)
        {
            // Choose destination
            // If there is a non-null current directory in right pane, use the highlighted
            // node in right pane when it's a directory, else the current directory.
            //
            var checkedSources = LeftFileBrowser.CurrentCheckedItems.Select(n => n.Path).ToList();

            // A null destination, which means the right pane has no current directory, also stops
            // the request with a warning. isMove picks between move and copy within the single
            // command.
            var dest = GetDestinationPath();
            if (checkedSources.Any() && dest != null)
            {
                commandHandler.CopyOrMove(BrowserPaneType.Left, BrowserPaneType.Right, checkedSources, dest, isMove);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "CopyOrMoveFiles: bad path selections.");
            }
        }

        /// <summary>
        /// Example: if the right pane is in folder D with subfolder S highlighted, this returns S's
        /// path; with a file or nothing highlighted, it returns D's path; with no current
        /// directory, it returns null.
        /// </summary>
        private string GetDestinationPath()
        {
            if (RightFileBrowser.CurrentDirectoryNode != null)
            {
                if ((RightFileBrowser.CurrentHighlightedNode == null) || !RightFileBrowser.CurrentHighlightedNode.IsDir)
                {
                    return RightFileBrowser.CurrentDirectoryNode.Path;
                }
                return RightFileBrowser.CurrentHighlightedNode.Path;
            }
            return null;
        }

        /// <summary>
        /// Acts only when exactly one item is checked. The name sent is the trimmed RenameStr
        /// followed by the node's FileExtension, so with RenameStr " report " the new name begins
        /// with "report" and the extension is kept. The rename happens inside the node's parent
        /// path.
        /// </summary>
        private void RenameFile()
        {
            var selectedNodes = LeftFileBrowser.CurrentCheckedItems.ToList();

            if (selectedNodes.Count() == 1)
            {
                var selectedNode = selectedNodes.First();
                commandHandler.Rename(BrowserPaneType.Left, selectedNode.ParentPath, selectedNode.Name, RenameStr.Trim() + selectedNode.FileExtension);
            }
        }

        /// <summary>
        /// The first checked item decides the direction. If it is writable, every checked writable
        /// item is made read-only; if it is read-only, every checked read-only item is made
        /// writable. Items already in the target state are skipped.
        /// </summary>
        private void ToggleReadOnlyAttribute()
        {
            // ReadOnly status comes from the set of 'files and folders' from the FileBrowser.
            //
            var selectedNode = LeftFileBrowser.CurrentCheckedItems.FirstOrDefault();
            if (selectedNode != null)
            {
                // Toggle ReadOnly (note the assumption of only two possible states)
                var makeReadOnly = !selectedNode.IsReadOnly;
                // Files that end with the same attributes share one command.
                foreach (var group in LeftFileBrowser.CurrentCheckedItems
                             .Where(node => node.IsReadOnly != makeReadOnly)
                             .GroupBy(node => node.IsReadOnly ? node.Attributes - 1 : node.Attributes + 1))
                {
                    // Each group key is the node's Attributes value minus one for read-only items
                    // or plus one for writable ones, and it is sent as the new attributes.
                    // Example: writable items with Attributes 32, 32 and 0 produce two calls, 33
                    // for the first two paths and 1 for the third.
                    commandHandler.SetAttributes(BrowserPaneType.Left, group.Select(n => n.Path).ToList(), group.Key);
                }
            }
        }

        /// <summary>
        /// Any pane other than Left is treated as the right pane. The request uses that pane's
        /// current directory and the new directory name entered in it.
        /// </summary>
        private void MakeNewDirectory(BrowserPaneType browserPane)
        {
            if (browserPane == BrowserPaneType.Left)
            {
                commandHandler.MakeDirectory(browserPane, LeftFileBrowser.CurrentDirectoryNode.Path, LeftFileBrowser.NewDirectoryName);
            }
            else
            {
                commandHandler.MakeDirectory(browserPane, RightFileBrowser.CurrentDirectoryNode.Path, RightFileBrowser.NewDirectoryName);
            }
        }

        #endregion FileOperationRequestHandlers

        #region EditModeCommandHandlers

        public ICommand EditModeCommand
        {
            get { return editModeCommand; }
            private set { editModeCommand = value; }
        }
        #endregion

        #region EditModeUICommandHandlers

        /// <summary>
        /// Flips EditModeEnabled, so the setter's recomputation and notifications run on each
        /// execution.
        /// </summary>
        private void ToggleEditMode(object parameter)
        {
            EditModeEnabled = !EditModeEnabled;
        }

        #endregion

        private void InitializeEditModeCommand()
        {
            // Only the execute delegate is set, and executing the command toggles edit mode.
            EditModeCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnEditModeCommand
            };
        }

        private void RegisterEventHandlers()
        {
            // Both panes report subdirectory and disk changes to the same handlers, which pass the
            // pane type on.
            LeftFileBrowser.ChangeToSubDirHandler += OnFileBrowserSubDirChange;
            RightFileBrowser.ChangeToSubDirHandler += OnFileBrowserSubDirChange;

            LeftFileBrowser.DiskBrowser.SelectedDiskHandler += OnSelectedDiskChange;
            RightFileBrowser.DiskBrowser.SelectedDiskHandler += OnSelectedDiskChange;

            // Only checks in the left pane affect button availability, because every edit
            // operation acts on left-pane items.
            LeftFileBrowser.BrowserCheckedNodesChanged += OnBrowserSelectionChange;

            // Registers the new-directory and parent-directory buttons of each pane, plus the five
            // edit buttons.
            RegisterFileOperation(LeftFileBrowser.NewDirectory);
            RegisterFileOperation(RightFileBrowser.NewDirectory);
            RegisterFileOperation(LeftFileBrowser.GoToParentDir);
            RegisterFileOperation(RightFileBrowser.GoToParentDir);
            RegisterFileOperation(Rename);
            RegisterFileOperation(Copy);
            RegisterFileOperation(Move);
            RegisterFileOperation(Delete);
            RegisterFileOperation(ToggleReadOnly);
        }

        private void OnEditModeCommand(object parameter)
        {
            ToggleEditMode(parameter);
        }
    }
}
