using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Options;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    class SaveAllClientsZipWorkElement : SaveClientsWorkElement
    {
        private readonly string zipPath;
        private readonly ZipWorkElement zipElement;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SaveAllClientsZipWorkElement", SourceLevels.Error);

        public SaveAllClientsZipWorkElement(int id, string description, string archivePath, List<ProxyClient> clients) : base(id, description, clients)
        {
            zipPath = archivePath;

            zipElement = new ZipWorkElement(this, "Zip saved data to archive", zipPath, SystemFilePaths.ProjectTempDir, ZipMode.Compress);
        }

        protected override void DoTheWork()
        {
            AddArchiveNotes(Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectNotes);

            if (Options.Options.IsLiveFamily)
            {
                // The comment goes on the archive only in the live family.
                zipElement.ZipComment = "This showfile is not compatible with Live V1 and V2 software.";
            }

            base.DoTheWork();

            // Renaming must happen after the save writes the temp folder and before zipping, so
            // the archive holds the new names.
            ConvertLegacyDirectoryNames();
            zipElement.Run();

            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo.ClearRestoringFile();
        }

        private void ConvertLegacyDirectoryNames()
        {
            // rename FrontPanel1 etc to RemoteFrontPanel1 etc.
            var legacyNames = new String[] { "FrontPanel1", "FrontPanel2", "SmallScreen1", "SmallScreen2" };

            // Any failure is logged and skipped, so a rename error never stops the zip; folders
            // renamed before the error stay renamed.
            try
            {
                foreach (var legacyName in legacyNames)
                {
                    var legacyDirectory = Path.Combine(SystemFilePaths.ProjectTempDir, legacyName);
                    trace.TraceEvent(TraceEventType.Information, 0, "Checking for {0}", legacyDirectory);

                    if (Directory.Exists(legacyDirectory))
                    {
                        var remoteName = Path.Combine(SystemFilePaths.ProjectTempDir, "Remote" + legacyName);
                        trace.TraceEvent(TraceEventType.Information, 0, "Moving {0} to {1} because no matching proxy was found", legacyDirectory, remoteName);
                        // A folder such as FrontPanel1 becomes RemoteFrontPanel1.
                        Directory.Move(legacyDirectory, remoteName);
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ConvertLegacyDirectoryNames threw {0}", e);
            }
        }
    }
}
