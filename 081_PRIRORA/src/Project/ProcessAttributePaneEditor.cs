/*
 * Saves the given clients through the base class and then compresses the project temp directory
 * into an archive. The project notes are queued first so the base file-system step writes them
 * too. For the live family, a compatibility comment is set on the archive. After the base save,
 * old fixed-name folders are renamed with a "Remote" prefix so the archive holds the new names.
 * The zip runs next, and RestoreInfo.ViewMemory is called last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;

namespace Project
{
    internal class ProcessAttributePaneEditor : XmlFileScopePaneEditor
    {
        private readonly string archivePath;
        private readonly ZipWorkElement zipElement;

        public ProcessAttributePaneEditor(int identifier, string description, string archive, List<ProxyClient> clientsToSave) : base(identifier, description, clientsToSave)
        {
            archivePath = archive;
            // Built once, so every run compresses the same temp directory into the same archive
            // path.
            zipElement = new ZipWorkElement(this, "Zip saved data to archive", archivePath, SystemFilePaths.ProjectTempDir, ZipMode.Compress);
        }

        /// <summary>
        /// With SourceLevels.Error, the Information traces below are filtered out and only the
        /// caught exception is written.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SaveAllClientsZipWorkElement", SourceLevels.Error);

        protected override void DoTheWork()
        {
            // This must come before base.DoTheWork, because it adds the notes to the file-system
            // step that the base run executes.
            UpdatePath(Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectNotes);

            if (Options.Options.IsLiveFamily)
            {
                zipElement.ZipComment = "This showfile is not compatible with Live V1 and V2 software.";
            }
            base.DoTheWork();

            // Renaming before zipping means the archive stores the Remote-prefixed names.
            RenameLegacyDirectories();
            zipElement.Run();
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo.ViewMemory();
        }

        private void RenameLegacyDirectories()
        {
            string[] array = {
                    "FrontPanel1",
                    "FrontPanel2",
                    "SmallScreen1",
                    "SmallScreen2"
                };
            // The first failing move stops the remaining renames, but the exception is only
            // traced, so the zip still runs.
            try
            {
                foreach (string directoryName in array)
                {
                    string text = Path.Combine(SystemFilePaths.ProjectTempDir, directoryName);
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Checking for {0}", text);

                    if (Directory.Exists(text))
                    {
                        // For example, ProjectTempDir/FrontPanel1 becomes
                        // ProjectTempDir/RemoteFrontPanel1. If that target already exists,
                        // Directory.Move throws and the catch below handles it.
                        string text2 = Path.Combine(SystemFilePaths.ProjectTempDir, "Remote" + directoryName);
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Moving {0} to {1} because no matching proxy was found", text, text2);

                        Directory.Move(text, text2);
                    }
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ConvertLegacyDirectoryNames threw {0}", ex);
            }
        }
    }
}
