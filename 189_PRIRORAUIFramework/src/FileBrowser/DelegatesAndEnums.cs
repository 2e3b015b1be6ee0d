/*
 * Declares the callback shapes the file browser raises and the file operations it offers; each
 * pane-related delegate carries BrowserPaneType so one handler can serve both panes.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public delegate void DiskSelectedDelegate( BrowserPaneType browserPane, SelectableDiskInfoViewModel dvm );
    public delegate void BrowserViewChangeDelegate( BrowserPaneType browserPane, string newNodePath );
    public delegate void BrowserNodeListChangeDelegate(BrowserPaneType browserPane, IEnumerable<FileSystemNodeViewModel> nodes );
    public delegate void EditModeEnabledChangeDelegate( bool editEnabled );

    public enum FileOperation
    {
        Rename,
        Copy,
        Move,
        Delete,
        ToggleReadOnly,
        MakeNewDir,
        GoToParentDir,
    }
    /// <summary>
    /// Handlers receive the pane the operation came from together with the operation.
    /// </summary>
    public delegate void FileOperationDelegate( BrowserPaneType paneType, FileOperation fo );
}
