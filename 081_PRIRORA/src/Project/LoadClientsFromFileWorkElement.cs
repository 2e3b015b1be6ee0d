using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace Project
{
    /// <summary>
    /// Base class for work elements that load client data
    /// </summary>
    internal abstract class LoadClientsFromFileWorkElement : LoadClientsWorkElement
    {


        private static readonly SeverityTraceSource ts = new SeverityTraceSource("LoadClientsFromFileWorkElement", SourceLevels.Information);
        private ReadMetadataWorkElement loadMetaData;

        private readonly List<ProxyClient> clientsToLoad;

        /// <summary>
        /// holds path to data to be loaded. All methods in this class expect this data to be on disk
        /// </summary>
        private string dataDirectoryPath;



        /// <summary>
        /// Constructs a base class for work elements that load client data from file.
        /// </summary>
        /// <param name="jobID">job ID for this work element</param>
        /// <param name="workPath">Description</param>
        /// <param name="clients">clients to load client data for</param>
        protected LoadClientsFromFileWorkElement(int jobID, string workPath, List<ProxyClient> clients)
            :base(jobID,workPath,clients, DataCheckType.urlInitialized)
        {
            this.clientsToLoad = clients;
            if (this.clientsToLoad.Count==0)
            {
                this.UserErrorMessage = "Invalid showfile clients for load.";
                throw new InvalidOperationException("No clients for load!");
            }
        }

        /// <summary>
        /// Gets the directory containing all client data to be loaded.
        /// </summary>
        protected string DataDirectoryPath
        {
            get { return this.dataDirectoryPath;}
            set { this.dataDirectoryPath = value;}
        }



        /// <summary>
        /// Creates and runs work element to load all client LegacyProjectItemData(s) in ClientsToLoad
        /// in directory passed in path into own ProjectItemDataCollection
        /// </summary>
        protected void LoadClientData()
        {
            var projectMetadata = this.LoadMetadata();
            if(projectMetadata.MajorVersion <= 1)
                this.DataLoadWork = new ReadVersion1ClientsDataWorkElement(this, DataDirectoryPath, clientsToLoad, projectMetadata);
            else if(projectMetadata.MajorVersion <= 4)
                this.DataLoadWork = new ReadVersion2To4ClientsDataWorkElement(this, DataDirectoryPath, clientsToLoad, projectMetadata);
            else
                this.DataLoadWork = new ReadVersion5ClientsDataWorkElement(this, DataDirectoryPath, clientsToLoad, projectMetadata);

            this.DataLoadWork.Run();
        }


        private ProjectMetadata LoadMetadata()
        {
            loadMetaData = new ReadMetadataWorkElement (this, DataDirectoryPath);
            loadMetaData.Run();
            
            var metadataW = loadMetaData.OutputData.OfType<XmlMetadataWrapper>().FirstOrDefault();
            if (metadataW?.Metadata == null)
            {
                ts.TraceEvent(TraceEventType.Error,0, "Null metadata generated!");
                this.UserErrorMessage = "No valid metadata found in archive.";
                throw new NullReferenceException("Null metadata");
            }
            return metadataW.Metadata;
        }
    }
}
