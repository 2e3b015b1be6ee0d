using PRIRORA.TempestUtils;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Threading;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace Project
{
    /// <summary>
    ///  Work element for saving all current client data and copying it to the background directory.
    /// </summary>
    class SaveAllClientsToBackgroundWorkElement : SaveClientsWorkElement
    {

        private readonly CopyToBackgroundWorkElement copyToBackground;

        public SaveAllClientsToBackgroundWorkElement(int id, string description, List<ProxyClient> clients, ThreadPriority? priority) : base(id, description, clients, priority)
        {
            copyToBackground = new CopyToBackgroundWorkElement(this, "Copy to background directory", SystemFilePaths.ProjectTempDir);
        }

        /// <summary>
        /// Notes go into the write input before the base save runs, so they are written with the
        /// client data.
        /// </summary>
        protected override void DoTheWork()
        {
            AddArchiveNotes(Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectNotes);
            base.DoTheWork();

            // The copy only runs after the base save has written the temp folder.
            copyToBackground.Run();
            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo.ClearRestoringFile();
        }
    }
}
