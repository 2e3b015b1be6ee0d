using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    /// Saves client settings to background, user and deleted stores(singleton settings instances)
    /// Clients are the recipients of the save
    /// </summary>
    internal class CopyClientWorkElement : LoadClientsWorkElement
    {
        /// <summary>
        /// Packages data and writes to disk.
        /// </summary>
        private readonly WorkElement archiveWorkElement;

        /// <summary>
        /// Creates the file metadata for the saved client
        /// </summary>
        private readonly WorkElement metadataWorkElement;

        /// <summary>
        /// Generates and writes the background dir to disk
        /// </summary>
        private readonly CopyToBackgroundWorkElement dirGenWE;

        private readonly ProxyClientDetails clientDetails;

        public CopyClientWorkElement(int jobId, string workPath, ProxyClient sourceClient, ProxyClient proxyClient) 
            : base(jobId, workPath, new List<ProxyClient> { proxyClient }, DataCheckType.captionSet)
        { 
            this.clientDetails = proxyClient.Details;
            this.DataLoadWork = new SaveProxyClientWorkElement(this, "Copy proxy client " + sourceClient.Details, sourceClient, SaveRequestDataMode.SaveCurrentDataIfAny);
            this.archiveWorkElement = new SaveClientDataToFileSystemWorkElement(this, SystemFilePaths.ProjectTempDir);
            this.metadataWorkElement = new CreateMetadataWorkElement(this, "Create file metadata after sync", SystemFilePaths.ProjectTempDir, new List<ProxyClientDetails> { this.clientDetails });
            this.dirGenWE = new CopyToBackgroundWorkElement(this, "Copy to background dir after sync", SystemFilePaths.ProjectTempDir);

        }
        protected override void DoTheWork()
        {
            this.DataLoadWork.Run();

            //tag copied data with the target client
            foreach (var data in this.DataLoadWork.OutputData.OfType<BinaryProjectItemData>())
                data.ClientTagName = this.clientDetails.TagName;

            //arch settings
            this.archiveWorkElement.InputData.AddRange(this.DataLoadWork.OutputData);
            this.metadataWorkElement.Run();
            this.archiveWorkElement.InputData.AddRange(this.metadataWorkElement.OutputData);
            this.RunLoadWork();
            this.archiveWorkElement.Run();

            this.dirGenWE.Run();

        }
    }
}
