/*
 * Defines a server command that loads the active proxy clients from an archive file, with a
 * recovery work element that clears the ready clients on the same targets.
 */
using System.IO;
using Project;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib {
    public class LoadAllClientsCommand : ServerCommand {
        private readonly string archivePath;

        /// <summary>
        /// The description uses only the file name, so 'shows/show1.zip' becomes "Load from file:
        /// 'show1.zip'". The target clients are fetched from the project server once, at
        /// construction.
        /// </summary>
        public LoadAllClientsCommand(string archivePath)
            : base("Load from file: '" + Path.GetFileName(archivePath) + "'", Singleton<Project>.Instance.Server.Clients.ResetSyncAndGetActiveProxyClients()) {
            CommandFilePath = this.archivePath = archivePath;
            NeedsModalDialog = true;
            NeedsStatusBarIndicator = true;
        }

        protected override void CreateMainWorkElement() {
            MainWorkElement = new LoadClientsFromZipWorkElement(JobId, Description, TargetProxies) {
                PathToZip = archivePath
            };
        }

        protected override void CreateErrorRecoveryWorkElement() {
            ErrorRecoveryWorkElement =
                new ClearReadyClientsWorkElement(JobId, "Clear all after load error", TargetProxies);
        }
    }
}
