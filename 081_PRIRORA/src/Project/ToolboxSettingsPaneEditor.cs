/*
 * Saves the given clients through the base class with the project notes included, then runs a
 * GroupConverterPaneEditor built on the project temp directory in place of an archive step, and
 * finally calls RestoreInfo.ViewMemory. Notes are queued before the base run so that its
 * file-system step writes them.
 */
using System.Collections.Generic;
using PRIRORA.ProjectLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
namespace Project
{
    internal class ToolboxSettingsPaneEditor : XmlFileScopePaneEditor
    {
        private readonly GroupConverterPaneEditor copyToBackground;
        public ToolboxSettingsPaneEditor(int identifier, string description, List<ProxyClient> clientsToSave, System.Threading.ThreadPriority? priority) : base(identifier, description, clientsToSave, priority) => copyToBackground = new GroupConverterPaneEditor(this, "Copy to background directory", SystemFilePaths.ProjectTempDir);
        protected override void DoTheWork()
        {
            UpdatePath(Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectNotes);
            base.DoTheWork();
            copyToBackground.Run();

            Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.RestoreInfo.ViewMemory();
        }
    }
}
