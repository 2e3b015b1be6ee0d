using System.Collections.Generic;
using PRIRORA.TempestUtils;
using PRIRORA.ProjectLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    /// Loads data from user save or backup save
    /// </summary>
    internal class LoadClientsFromZipWorkElement : LoadClientsFromFileWorkElement
    {

        private string pathToZip;

        public LoadClientsFromZipWorkElement(int jobId, string workPath, List<ProxyClient> clients)
            : base(jobId, workPath, clients)
        {
            this.DataDirectoryPath = SystemFilePaths.ProjectTempDir;
        }

        /// <summary>
        /// Path to archive with data to be restored
        /// </summary>
        public string PathToZip
        { 
            get{return this.pathToZip;}
            set{this.pathToZip=value;}
        }

        /// <summary>
        /// Unzips the archive at PathToZip into the project temp directory and loads the client data from it.
        /// </summary>
        protected override void DoTheWork()
        {
            var unzip = new ZipWorkElement(this, "UnZip data archive", PathToZip
                                             , DataDirectoryPath,ZipMode.Uncompress);
            unzip.Run();
            this.LoadClientData();
            this.RunLoadWork();
        }
    }

}
