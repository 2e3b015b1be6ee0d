/*
 * Wraps one left-pane file browser and passes its navigation and file operations to a command
 * handler. Update pushes a directory listing and disk list in from outside. User actions in the
 * pane come back through the handlers hooked up in the constructor. They become handler calls to
 * descend, ascend, select a disk or make a directory.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Encapsulates a single pane file browser
    /// </summary>
    public class SinglePaneFileBrowserViewModel : BrowserOperationsViewModel
    {
        private readonly IFileSystemCommandHandler _cmdHandler;
        private readonly FsNodeViewModelCreator _nodeCreator;
        private FileBrowserViewModel _fileBrowser;

        public SinglePaneFileBrowserViewModel(IFileSystemCommandHandler cmdHan, IFileSystemTreeNodeFilter filter, PresetFsNodeViewModelCreator nodeCreator, string extraInvalidPathNameChars)
        {
            _cmdHandler = cmdHan;
            _nodeCreator = nodeCreator;
            // The browser is created as the left pane, which matches MakeNewDirectory acting only
            // for that pane.
            AddChildren(FileBrowser = new FileBrowserViewModel(BrowserPaneType.Left, false, ""));
            FileBrowser.SetNodeFilter(filter);
            HookupViewModelHandlers();
            FileBrowser.SetExtraInvalidChars(extraInvalidPathNameChars);
        }

        public FileBrowserViewModel FileBrowser
        {
            get => _fileBrowser;
            private set => _fileBrowser = value;
        }

        public void Update(FileNavigatorAssignerArgs e)
        {
            // When disabled, nothing is pushed, so the pane keeps its previous listing and only
            // Enabled changes.
            Enabled = e.BrowserIsEnabled;
            if (Enabled)
            {
                // Only the left-hand fields of the arguments are used.
                FileBrowser.Update(_nodeCreator.MakeFsNodeViewModel(e.LhsBrowseDir), _nodeCreator.MakeFsNodeVms(e.LhsDirItems));
                // The disk whose system name equals the browse directory's root is marked
                // selected.
                FileBrowser.DiskBrowser.Update(DisplayConversion.GetSelectableDisks(e.AvailableLhsDrives, e.LhsBrowseDir));
            }
        }

        /// <summary>
        /// ChangeToSubDir fileBrowser
        /// </summary>
        protected override void OnFileBrowserSubDirChange(BrowserPaneType browserPane,  string  newNodePath)
        {
            _cmdHandler.DescendDirectory(browserPane, newNodePath);
        }

        protected override void OnSelectedDiskChange(BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm)
        {
            _cmdHandler.SelectDisk(browserPane, dvm.SystemPath);
        }

        protected override void FileOperationHandler(BrowserPaneType browserPane, FileOperation fileOp)
        {
            // Operations that arrive while disabled are ignored.
            if (!Enabled) return;
            // Only new-directory and parent-directory are handled; any other operation does
            // nothing.
            switch (fileOp)
            {
                case FileOperation.MakeNewDir:
                    MakeNewDirectory(browserPane);
                    break;
                case FileOperation.GoToParentDir:
                    _cmdHandler.AscendDirectory(browserPane);
                    break;
            }
        }

        private void MakeNewDirectory(BrowserPaneType browserPane)
        {
            // Requests for any pane other than the left are dropped, since this view model owns
            // only a left browser.
            if (browserPane != BrowserPaneType.Left) return;
            // The folder is created in the current directory under the name the browser proposes.
            _cmdHandler.MakeDirectory(browserPane, FileBrowser.CurrentDirectoryNode.Path,
                    FileBrowser.NewDirectoryName);
        }

        private void HookupViewModelHandlers()
        {
            FileBrowser.ChangeToSubDirHandler += OnFileBrowserSubDirChange;
            FileBrowser.DiskBrowser.SelectedDiskHandler += OnSelectedDiskChange;
            // Only these two operations are registered, matching the cases that
            // FileOperationHandler handles.
            RegisterFileOperation(FileBrowser.NewDirectory);
            RegisterFileOperation(FileBrowser.GoToParentDir);
        }
    }
}
