/*
 * Shared restore steps for clients loaded from unpacked show data. A subclass sets
 * DataDirectoryPath and then calls AddMethod. AddMethod reads the metadata from that directory,
 * picks a reader by major version, runs it, and leaves it in DataLoadWork for the base's
 * RegisterActivator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;

namespace Project
{

    /// <summary>
    ///  Abstract base for classes that restore clients from archived show data.
    /// </summary>
    internal abstract class EditorTypePaneEditor : ToolboxDictionaryPaneEditor
    {
        private ConfigOptionsPaneEditor metadataReader;
        private readonly List<ProxyClient> clients;

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("LoadClientsFromFileWorkElement", SourceLevels.Information);

        private string dataDirectoryPath;

        /// <summary>
        /// The load type is always currentPath, so every data handler the base creates for these
        /// clients is a ServerDictionaryPaneEditor.
        /// </summary>
        protected EditorTypePaneEditor(int id, string description, List<ProxyClient> proxyClients) : base(
                id, description, proxyClients, ActivatorFactoryPaneEditor.currentPath)
        {
            clients = proxyClients;
            // An empty client list fails at construction, with a user message set before the
            // exception.
            if (clients.Count == 0)
            {
                UserErrorMessage = "Invalid showfile clients for load.";
                throw new
                    System.InvalidOperationException("No clients for load!");
            }
        }

        protected string DataDirectoryPath
        {
            get { return dataDirectoryPath; }
            set { dataDirectoryPath = value; }
        }

        protected void AddMethod()
        {
            //read the file and populate out own data.
            var metadata = LoadMetadata();
            // Version bands are as follows: 1 or lower uses FormSerializerPaneEditor, 2 to 4 uses
            // WindowCollectionPaneEditor, and anything above 4 uses DriveStreamPaneEditor. For
            // example, version 3 takes the middle branch.
            if (metadata.MajorVersion <= 1)
            {
                DataLoadWork = new FormSerializerPaneEditor(this, DataDirectoryPath, clients, metadata);
            }
            else if (metadata.MajorVersion <= 4)
            {
                DataLoadWork = new WindowCollectionPaneEditor(this, DataDirectoryPath, clients, metadata);
            }
            else
            {
                DataLoadWork = new DriveStreamPaneEditor(this, DataDirectoryPath, clients, metadata);
            }

            DataLoadWork.Run();
        }

        private ProjectMetadata LoadMetadata()
        {
            // The reader is kept in a field and reads from DataDirectoryPath, so that path must be
            // set before AddMethod is called.
            metadataReader = new ConfigOptionsPaneEditor(this, DataDirectoryPath);
            metadataReader.Run();
            var metaDataXmlWrapper = metadataReader.OutputData.OfType<XmlMetadataWrapper>().FirstOrDefault();
            // A missing wrapper and a wrapper without metadata both fail the same way, with the
            // same user message and exception.
            if (metaDataXmlWrapper == null || metaDataXmlWrapper.Metadata == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Null metadata generated!");
                UserErrorMessage = "No valid metadata found in archive.";
                throw new System.NullReferenceException("Null metadata");
            }

            return metaDataXmlWrapper.Metadata;
        }
    }
}
