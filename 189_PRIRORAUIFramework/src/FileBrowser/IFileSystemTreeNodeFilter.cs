using System;
using System.Collections.Generic;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Chooses which nodes of a directory a browser pane shows.
    /// </summary>
    public interface IFileSystemTreeNodeFilter
    {
        /// <summary>
        /// Raised when the filter's parameters change, so the pane filters its nodes again.
        /// </summary>
        event EventHandler FilterParametersChanged;

        IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes);
    }
}
