using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig;

namespace SetupMenu.ViewModels.Broadcast
{
    /// <summary>
    /// Filters the nodes to only return directories and the specified client data type.
    /// </summary>
    internal class ClientDataTypeNodeFilter : IFileSystemTreeNodeFilter
    {
        /// <summary>
        /// Starts as the enum default until OnClientScopeChanged is first called.
        /// </summary>
        private ClientDataType clientDataType;
        
        #region Implementation of IFileSystemTreeNodeFilter
        /// <summary>
        /// Occurs when when the parameters to the filter have been changed
        /// </summary>
        public event EventHandler FilterParametersChanged;

        /// <summary>
        /// Filters the nodes. Returns only directories and metadata with the set ClientDataType
        /// </summary>
        /// <param name="theNodes">Collection of nodes that needs filtering.</param>
        /// <returns>Collection with filtered nodes.</returns>
        public IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes)
        {
            var filteredNodes = new List<FileSystemNodeViewModel>();
            foreach (var node in theNodes)
            {
                if (node.IsDir)
                {
                    filteredNodes.Add(node);
                }
                else
                {
                    // A file stays only if its metadata is offline config metadata of the current
                    // type. Files with no metadata or with other metadata are dropped.
                    var offlineConfigMetadataViewModel = node.Metadata as OfflineConfigFsNodeMetadataViewModel;
                    if (offlineConfigMetadataViewModel != null && offlineConfigMetadataViewModel.ClientType == clientDataType)
                    {
                        filteredNodes.Add(node);
                    }
                }
            }
            return filteredNodes;
        }
        #endregion

        /// <summary>
        /// Records the new data type and raises FilterParametersChanged so the browser filters its
        /// nodes again.
        /// </summary>
        public void OnClientScopeChanged(object sender, ClientDataTypeEventArgs e)
        {
            this.clientDataType = e.DataType;
            var handler = FilterParametersChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
