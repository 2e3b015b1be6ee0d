/*
 * Reads per-client item data from an unpacked show directory without loading it into clients.
 * Subclasses choose each client's subfolder (AttachMethod) and how one file becomes a data object
 * (AllocateTreeNode). SelectBookmark walks the clients, lists every file in each client's folder
 * under DataPath, and adds one object per file to OutputData. It reads from the file system where
 * the object supports that. A show whose metadata lists no saved clients is rejected, and so is a
 * main AS or FP client with no files; other clients without files are only reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.StatusBarLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// Work element reads client data for each client in the show file.  It creates the
    /// client-specific data objects, but does not actually load these
    /// into the client.
    /// </summary>
    internal abstract class ReferenceConverterPaneEditor : WorkElement
    {
        private ProjectMetadata metadata;
        private string dataPath;
        private List<ProxyClient> proxyClients;
        private IEnumerable<string> savedClientTagNames;

        protected static readonly SeverityTraceSource currentPath
            = new SeverityTraceSource("ReadClientsDataWorkElement", SourceLevels.Information);

        protected ReferenceConverterPaneEditor(WorkElement parent, string path, List<ProxyClient> clients, ProjectMetadata projectMetadata) : base(parent, "Read all client data from file")
        {
            DataPath = path;
            ProxyClients = clients;
            Metadata = projectMetadata;
            // The Select is deferred, so the tag names are re-read from Metadata.SavedClients each
            // time they are enumerated.
            SavedClientTagNames = Metadata.SavedClients.Select(m => m.TagName);
        }

        protected ProjectMetadata Metadata
        {
            get { return metadata; }
            private set { metadata = value; }
        }

        protected string DataPath
        {
            get { return dataPath; }
            private set { dataPath = value; }
        }

        protected List<ProxyClient> ProxyClients
        {
            get { return proxyClients; }
            private set { proxyClients = value; }
        }

        protected IEnumerable<string> SavedClientTagNames
        {
            get { return savedClientTagNames; }
            private set { savedClientTagNames = value; }
        }

        protected void SelectBookmark()
        {
            currentPath.TraceEvent(TraceEventType.Verbose, 0, "ReadDataForClients called with saved metadata client tags: {0}", SavedClientTagNames.AsString());

            // Only whether the saved tag list is empty is checked. Every client in ProxyClients is
            // then read, whether or not its tag appears in that list.
            if (SavedClientTagNames.Any())
            {
                foreach (var client in ProxyClients)
                {
                    TryReadDataForClient(client);
                }
            }
            else
            {
                UserErrorMessage = "This showfile has no valid client data.";
                throw new
                    InvalidOperationException("There is no valid saved client data in metadata");
            }
        }

        private void TryReadDataForClient(ProxyClient client)
        {
            currentPath.TraceEvent(TraceEventType.Verbose, 0, "TryReadDataForClient called for {0}", client.Details.TagName);
            // The same folder name is used both to find the files and as the clientFolder argument
            // of AllocateTreeNode.
            var searchPattern = AttachMethod(client.Details);
            var dataFiles = GetDataFileListForClient(searchPattern);

            if (dataFiles.Count > 0)
            {
                foreach (var s in dataFiles)
                {
                    currentPath.TraceEvent(TraceEventType.Verbose, 0, "ReadAllDataForClient reading file \"{0}\" for {1}", s, client.Details.TagName);
                    // The item name is the file name without its extension, so a file Mixer.dat in
                    // the client folder gives item name Mixer.
                    var itemName = Path.GetFileNameWithoutExtension(s);
                    var clientData = AllocateTreeNode(client.Details.TagName, searchPattern, itemName);
                    (clientData as IPerformsFileSystemOperations)?.LoadFromFileSystem(DataPath);
                    OutputData.Add(clientData);
                }
            }
            else
            {
                // Missing files are fatal only for clients that ClientIsMainASOrFP accepts; all
                // other clients continue with no data.
                if (client.Details.ClientIsMainASOrFP())
                {
                    currentPath.TraceEvent(TraceEventType.Error, 0, "GetDataFileListForClient did not find any loadable data for client {0} in show {1}", client.Details.TagName, Metadata.Name);
                    UserErrorMessage = "No data found for " + client.Details.TagName +
                                              " during a showfile load command.";
                    throw new
                        InvalidOperationException("Missing data for local client " + client.Details.TagName);
                }
                else
                {
                    //network connections sometimes have no data.
                    var msg = "No data found for " + client.Details.MachineName + ":" + client.Details.TagName + " during load command.";
                    // Only server-type clients also show the message on the status bar, for a
                    // medium duration. Every non-fatal case is traced at Information level.
                    if (client.Details.Type == ComponentType.Server)
                    {
                        StatusBar.SendMessage(new StatusMsgEventArgs(msg, MsgAssignerArgs.StatusMessageDuration.Medium));
                    }
                    currentPath.TraceEvent(TraceEventType.Information, 0, msg);
                }
            }
        }

        private List<string> GetDataFileListForClient(string clientFolder)
        {
            // The client folder is relative to DataPath; if it is a rooted path, Path.Combine
            // returns it unchanged.
            var fullClientPath = System.IO.Path.Combine(DataPath, clientFolder);

            return GenerateFunction(fullClientPath);
        }

        protected abstract BinaryProjectItemData AllocateTreeNode(string clientTagName, string clientFolder, string itemName);

        protected abstract string AttachMethod(ProxyClientDetails details);

        /// <summary>
        /// A missing directory yields an empty list instead of throwing. Only files directly in the
        /// directory are listed, with no pattern filter, in the order the file system returns them.
        /// </summary>
        protected List<string> GenerateFunction(string directory)
        {
            if (Directory.Exists(directory))
            {
                return Directory.EnumerateFiles(directory).ToList();
            }

            return new List<string>();
        }
    }
}
