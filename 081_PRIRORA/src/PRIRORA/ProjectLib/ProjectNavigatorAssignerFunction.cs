/*
 * Exposes the project file browser as an assigner function. Display input goes to a
 * ProjectsBrowserCommandHandler, which sends browse data back through SendBrowseData and reports
 * errors and status to the status bar. The constructor hooks three server events: the browser is
 * disabled while the server blocks UI input, the file is highlighted after a successful save-as or
 * load-all, and the banned paths follow the current project path. Because the constructor reads
 * Project's Server, it can only be built after InitServer.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.ProjectLib
{
    public class ProjectNavigatorAssignerFunction : AssignerFunction, IFileBrowserDisplayHandler
    {
        /// <summary>
        /// Receives this object as its display and reporting handler, so browse results come back
        /// through SendBrowseData, ReportError and ReportStatus.
        /// </summary>
        private readonly ProjectsBrowserCommandHandler _projectBrowser;
        private readonly BlockingDialogLauncher _blockingDialogLauncher = new BlockingDialogLauncher();

        public ProjectNavigatorAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs)
            : base(name, regularity, regular, index, displayAs, null, InputValidity.TextOnly, OutputValidity.TextOnly, DisplayUnits.None)
        {
            _projectBrowser = new ProjectsBrowserCommandHandler(this, new ProjectsBrowserCommandHandler.NameCreator());
            _projectBrowser.UpdateBrowser();
            Singleton<Project>.Instance.Server.Feedback.UI.InputBlockStateChanged += ServerUiInputBlockStateChanged;
            Singleton<Project>.Instance.Server.Feedback.CommandExecutionStatechanged += OnUserCommandExecuteStateChanged;
            Singleton<Project>.Instance.Server.State.CurrentProjectPathChanged += OnProjectPathChanged;
            // Seeds the banned paths with the path at construction time, because
            // OnProjectPathChanged only fires on later changes.
            _projectBrowser.UpdateBannedPaths(Singleton<Project>.Instance.Server.State.ProjectPath);
        }


        // Block changes to the browser during spot operation on the server
        private void ServerUiInputBlockStateChanged(object sender, BoolValueEventArgs e)
        {
            // Inverted: while server input is blocked (true), the browser UI is disabled.
            _projectBrowser.SetBrowserUiEnabled(! e.BoolValue);
        }

        protected override void Input(ValueEventArgs e)
        {
            _projectBrowser.InputFromDisplay(e);
        }

        public void SendBrowseData(ValueEventArgs guiData)
        {
            SendToDisplays(guiData);
        }

        public void ReportError(string errorStr)
        {
            StatusBar.SendMessage(new ErrorMsgEventArgs(errorStr, MsgAssignerArgs.StatusMessageDuration.Long));
        }

        public void ReportStatus(string statusStr)
        {
            StatusBar.SendMessage(new StatusMsgEventArgs(statusStr, MsgAssignerArgs.StatusMessageDuration.Long));
        }

        private void OnProjectPathChanged(object sender, TextValueEventArgs e)
        {
            _projectBrowser.UpdateBannedPaths(e.TxtValue);
        }

        private void OnUserCommandExecuteStateChanged(object sender, ServerCommandDataEventArgs args)
        {
            var commandData = args.Data;
            // Reacts only to a command that finished successfully in its main work phase. Other
            // phases and failed runs leave the browser as it is.
            if (commandData.State == CommandState.CommandFinished && commandData.ExecPhase == WorkPhase.MainWorkPhase &&
                commandData.ExecStatus == WorkStatus.Finished)
            {
                // After a save-as or load-all, the resulting file is highlighted and the browser
                // is re-enabled.
                if ((commandData.CmdType == CommandType.SaveConfigurationAs || commandData.CmdType == CommandType.LoadAllClientsConfiguration))
                {
                    _projectBrowser.SetHighlightedFilePath(commandData.FilePath);
                    _projectBrowser.SetBrowserUiEnabled(true);
                }
            }
        }
    }
}
