using System.IO;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    /// Work element to delete all temp service directories for a particular client
    /// </summary>
    internal class DeleteTempServiceDirsWorkElement : WorkElement
    {
        private readonly ProxyClient client;

        /// <summary>
        /// </summary>
        /// <param name="jobID">parent work element</param>
        /// <param name="workPath">Description</param>
        /// <param name="client">the client whose temp service dir will be deleted</param>
        public DeleteTempServiceDirsWorkElement(WorkElement jobID, string workPath, ProxyClient client)
            : base(jobID, workPath)
        {
            this.client = client;
        }

        protected override void DoTheWork()
        {
            string dir =  Path.Combine(SystemFilePaths.ProjectTempDir, this.client.Details.TagName);
            if(Directory.Exists(dir))
                Directory.Delete(dir,true);
        }
    }
}
