using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UIFramework.Sorter.FileBrowser;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Orders the nodes a browser pane shows.
    /// </summary>
    public interface IFileSystemTreeNodeSorter : IGenericSorter<FileBrowserSortParameters>
    {
        /// <summary>
        /// Raised when the sort parameter or order changes, so the pane sorts its nodes again.
        /// </summary>
        event EventHandler SorterParametersChanged;

        IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes);
    }
}
