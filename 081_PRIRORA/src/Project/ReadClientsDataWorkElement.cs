using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace Project
{
    /// <summary>
    /// Work element instance for reading all client data.
    /// </summary>
    abstract class ReadClientsDataWorkElement : WorkElement
    {
        /// <summary>
        /// Base for reading saved client data; subclasses decide the client folder name and how an
        /// item is built.
        /// </summary>
        private ProjectMetadata metadata;
        private string dataPath;
        private List<ProxyClient> proxyClients;
        private IEnumerable<string> savedClientTagNames;
        protected static readonly SeverityTraceSource urlInitialized = new SeverityTraceSource("ReadClientsDataWorkElement", System.Diagnostics.SourceLevels.Information);

        protected ProjectMetadata Metadata
        {
            get => metadata;
            private set => metadata = value;
        }

        protected string DataPath
        {
            get => dataPath;
            private set => dataPath = value;
        }

        protected List<ProxyClient> ProxyClients
        {
            get => proxyClients;
            private set => proxyClients = value;
        }

        protected IEnumerable<string> SavedClientTagNames
        {
            get => savedClientTagNames;
            private set => savedClientTagNames = value;
        }

        protected ReadClientsDataWorkElement(WorkElement parent, string dataPath, List<ProxyClient> clients, ProjectMetadata projectMetadata) : base(parent, "Read all client data from file")
        {
            DataPath = dataPath;
            ProxyClients = clients;
            Metadata = projectMetadata;
            // Copied into a list once so later checks do not re-enumerate the metadata.
            SavedClientTagNames = Metadata.SavedClients.Select(client => client.TagName).ToList();
        }

        protected abstract BinaryProjectItemData CreateItemData(string clientTagName, string dataDir, string itemName);

        /// <summary>
        /// Throws when the metadata lists no saved clients; otherwise reads data for every proxy
        /// client, including ones not named in the metadata.
        /// </summary>
        protected void ReadDataForClients()
        {
            urlInitialized.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ReadDataForClients called with saved metadata client tags: {0}", SavedClientTagNames.AsString());

            // check we have some data first.
            if (SavedClientTagNames.Any())
            {
                foreach (ProxyClient client in ProxyClients)
                {
                    ReadDataForClient(client);
                }
            }
            else
            {
                UserErrorMessage = "This showfile has no valid client data.";
                throw new InvalidOperationException("There is no valid saved client data in metadata");
            }
        }

        private void ReadDataForClient(ProxyClient client)
        {
            urlInitialized.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "TryReadDataForClient called for {0}", client.Details.TagName);

            // The client folder is relative to DataPath; both are combined before listing files.
            var dataDir = GetClientDirectoryName(client.Details);
            var fileList = GetDataFileListForClient(dataDir);

            if (fileList.Count > 0)
            {
                foreach (var dataFilePath in fileList)
                {
                    urlInitialized.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ReadAllDataForClient reading file \"{0}\" for {1}", dataFilePath, client.Details.TagName);

                    // Each file in the client folder becomes one item, named by the file name
                    // without its extension.
                    var onlineItemName = Path.GetFileNameWithoutExtension(dataFilePath);
                    var project = CreateItemData(client.Details.TagName, dataDir, onlineItemName);
                    (project as IPerformsFileSystemOperations)?.LoadFromFileSystem(DataPath);
                    OutputData.Add(project);
                }
            }
            else
            {
                // Missing data is fatal only for a main AS or FP client; for any other client it
                // is logged, and a front panel also shows a status bar message.
                if (client.Details.ClientIsMainASOrFP())
                {
                    urlInitialized.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDataFileListForClient did not find any loadable data for client {0} in show {1}",
                        client.Details.TagName, Metadata.Name);
                    UserErrorMessage = "No data found for " + client.Details.TagName + " during a showfile load command.";
                    throw new InvalidOperationException("Missing data for local client " + client.Details.TagName);
                }
                var errorMessage = "No data found for " + client.Details.MachineName + ":" + client.Details.TagName + " during load command.";
                if (client.Details.Type == ComponentType.FrontPanel)
                {
                    PRIRORA.StatusBarLib.StatusBar.SendMessage(new StatusMsgEventArgs(errorMessage, MsgAssignerArgs.StatusMessageDuration.Medium));
                }
                urlInitialized.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, errorMessage);
            }
        }

        private List<string> GetDataFileListForClient(string clientDataDir)
        {
            var join = Path.Combine(DataPath, clientDataDir);
            return GetFilesInDirectory(join);
        }

        /// <summary>
        /// A missing folder gives an empty list rather than an exception, which ReadDataForClient
        /// treats as no data.
        /// </summary>
        protected List<string> GetFilesInDirectory(string directory)
        {
            return !Directory.Exists(directory) ? new List<string>() : Directory.EnumerateFiles(directory).ToList();
        }

        protected abstract string GetClientDirectoryName(ProxyClientDetails details);
    }
}
