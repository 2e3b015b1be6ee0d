using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Saves all clients in RestoreFile and BackgroundSave Collections and overwrites internal configuration
    /// </summary>
    public class SaveAllClientsBgndCommand : ServerCommand
    {         
        /// <summary>
        /// Targets come from GetUnassignedShowfileFollowers at the moment the command is
        /// constructed.
        /// </summary>
        public SaveAllClientsBgndCommand(ThreadPriority? priority=null)
            : base("Save to background", Singleton<Project>.Instance.Server.Clients.GetUnassignedShowfileFollowers(), priority)
        {
            // No modal dialog is shown; progress appears only through the status bar indicator.
            this.NeedsModalDialog = false;
            this.NeedsStatusBarIndicator = true;
        }

        protected override void CreateMainWorkElement()
        {
            this.MainWorkElement = new global::Project.SaveAllClientsToBackgroundWorkElement(this.JobId, this.Description, this.TargetProxies, this.Priority);
        }
    }
}
