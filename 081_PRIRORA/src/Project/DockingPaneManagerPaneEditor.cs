/*
 * Restores one client from its most recent saved data, using the restore info held by the project
 * server's client list. If DeployDeployment accepts the client and the WindowStreamPaneEditor
 * given to it, ExitOptions is called. The data is then either unpacked from CurZipDataPath into
 * the project temp directory or read in place from CurBgndPath, before the inherited metadata read
 * and clear-and-load steps. Otherwise the server's project data is cleared and the client is
 * cleared together with its file-system data. RegisterAddin follows either branch, and any
 * exception is traced and rethrown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
namespace Project
{
    /// <summary>
    /// Restores a single client from its most recently saved data. That data comes either from
    /// the background folder or from an unzipped data archive.
    /// If no saved data is available, the client is cleared as a fail-safe.
    /// </summary>
    internal class DockingPaneManagerPaneEditor : EditorTypePaneEditor
    {
        private readonly PRIRORA.ProjectLib.ProxyClientDetails clientDetails;
        private readonly ServerManagerPaneEditor restoreInfo;

        /// <summary>
        /// The single client is wrapped in a one-element list, so the base's non-empty check passes
        /// and the clear and load work covers only this client.
        /// </summary>
        public DockingPaneManagerPaneEditor(int id, string description, ProxyClient client)
            : base(id, description, new List<ProxyClient> { client })
        {
            clientDetails = client.Details;
            // The restore info is fetched once from the project singleton at construction and
            // reused by every call in DoTheWork.
            restoreInfo = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo;
        }

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("LoadClientFromLatestWorkElement", System.Diagnostics.SourceLevels.Information);

        protected override void DoTheWork()
        {
            try
            {
                var dd = new WindowStreamPaneEditor(traceSource);

                if (restoreInfo.DeployDeployment(clientDetails, dd))
                {
                    restoreInfo.ExitOptions(clientDetails);
                    RestoreFromLatest(dd);
                }
                else
                {
                    ClearClientsFailSafe();
                }

                // This runs after either branch, but is skipped when an earlier step throws.
                restoreInfo.RegisterAddin(clientDetails);
            }
            catch (System.Exception ex)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DoTheWork: encountered exception: {0}", ex);
                // A bare throw keeps the original stack trace after the error is traced.
                throw;
            }
        }

        private void ClearClientsFailSafe()
        {
            // Server-side project state is cleared first, then the client is cleared with
            // ClearClientAndFsData, waiting for async tasks.
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ClearProjectData();
            var clear = new ClearClientsWorkElement
                (this, "Fail-safe client clear during restore", ProxyClientsForLoad, ClearWaitBehaviour.WaitForAsyncTasks,
                    ClearDataBehaviour.ClearClientAndFsData);
            clear.Run();
        }

        private void RestoreFromLatest(WindowStreamPaneEditor latest)
        {
            TraceRestore(latest);

            // Only the currentWindow source is treated as an archive. Any other source is read
            // directly from CurBgndPath without unpacking.
            if (latest.Source == WindowStreamPaneEditor.PcitureFactoryPaneEditor.currentWindow)
            {
                DataDirectoryPath = SystemFilePaths.ProjectTempDir;
                UnzipArchive(latest.CurZipDataPath);
            }
            else
            {
                DataDirectoryPath = latest.CurBgndPath;
            }

            AddMethod();

            RegisterActivator();
        }

        private void TraceRestore(WindowStreamPaneEditor latest)
        {
            string type, path;
            // The source check here decides only the label and the paths written to the trace
            // message. It does not affect which data is restored.
            if (latest.Source == WindowStreamPaneEditor.PcitureFactoryPaneEditor.currentPath)
            {
                type = "background";
                path = $"{latest.CurBgndPath} \"{latest.CurZipDataPath}\"";
            }
            else
            {
                type = "user";
                path = latest.CurZipDataPath;
            }

            var message = $"Restoring last {type} data to {clientDetails.TagName} from {path} ({latest.CurZipDataPath}) {restoreInfo.ResolveDevice(clientDetails)}";
            traceSource.TraceEvent(TraceEventType.Information, 0, message);
        }

        private void UnzipArchive(string zipPath)
        {
            var unzip = new ZipWorkElement(this, "UnZip data archive", zipPath, DataDirectoryPath, ZipMode.Uncompress);
            unzip.Run();
        }
    }
}
