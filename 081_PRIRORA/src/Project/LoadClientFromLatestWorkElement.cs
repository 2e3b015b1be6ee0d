using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    /// This class is the entry point for client restore, specific to Project Feature, and
    /// holds information neccessary to restore the client, and depending on client and
    /// version of client in service, services all versions of data
    /// </summary>
    internal class LoadClientFromLatestWorkElement : LoadClientsFromFileWorkElement
    {
        private static readonly SeverityTraceSource ts = new SeverityTraceSource("LoadClientFromLatestWorkElement", SourceLevels.Information);

        private readonly ProxyClientDetails clientDetails;

        private readonly ClientRestoreInfo savedInfo;

        public LoadClientFromLatestWorkElement(int jobID, string workPath, ProxyClient client )
            : base(jobID, workPath, new List<ProxyClient> { client })
        {
            this.clientDetails = client.Details;

            this.savedInfo = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo;

        }

        protected override void DoTheWork()
        {
            try
            {
                var fileInfo = new RestartSourceInfo(ts);

                if (this.savedInfo.ShouldRestore(this.clientDetails, fileInfo))
                {
                    //has data, restore it
                    this.savedInfo.RecordRestoreAttempt(this.clientDetails);
                    this.RestoreFromSavedData(fileInfo);
                }
                else
                {
                    this.ClearClients();
                }
                this.savedInfo.RecordRestoreSuccess(this.clientDetails);

            }
            catch (Exception ex)
            {
                ts.TraceEvent(TraceEventType.Error, 0, "DoTheWork: encountered exception: {0}", ex);
                throw;
            }
        }

        private void ClearClients()
        {

            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ClearProjectData();

            ClearClientsWorkElement clearClient = new ClearClientsWorkElement(
                this,
                "Fail-safe client clear during restore",
                this.ProxyClientsForLoad,
                ClearWaitBehaviour.WaitForAsyncTasks,
                ClearDataBehaviour.ClearClientAndFsData);
            clearClient.Run();
        }

        private void RestoreFromSavedData(RestartSourceInfo fileInfo)
        {
            this.TraceRestoreSource(fileInfo);
            if (fileInfo.Source == RestartSourceInfo.RestartSource.LoadException)
            {
                DataDirectoryPath = SystemFilePaths.ProjectTempDir;
                this.UnzipArchive(fileInfo.CurZipDataPath);
            }

            else
            {
                DataDirectoryPath = fileInfo.CurBgndPath;
            }
            this.LoadClientData();
            this.RunLoadWork();
        }

        private void TraceRestoreSource(RestartSourceInfo fileInfo)
        {
            string saveType;
            string pathStr;
            if (fileInfo.Source == RestartSourceInfo.RestartSource.CrashRecovery)
            {
                saveType = "background";
                pathStr = fileInfo.CurBgndPath + " \"" + fileInfo.CurZipDataPath + "\"";
            }
            else
            {
                saveType = "user";
                pathStr = fileInfo.CurZipDataPath;
            }
            var msg = "Restoring last " + saveType + " data to " + this.clientDetails.TagName + " from " + pathStr + " (" + fileInfo.CurZipDataPath + ") " +
                   this.savedInfo.DescribeAttempt(this.clientDetails);
            ts.TraceEvent(TraceEventType.Information, 0, msg);
        }

        private void UnzipArchive(string zipFile)
        {
            var unzip = new ZipWorkElement(this, "UnZip data archive", zipFile
                                             , DataDirectoryPath, ZipMode.Uncompress);
            unzip.Run();

        }
    }

}
