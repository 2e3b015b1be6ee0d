/*
 * Drives the project file browser: plain file commands from the display go to the base file
 * browser, while project commands (save all, load all, reset all, set notes) are sent to the
 * project server and both panes are then refreshed. The browser UI stays disabled after a launched
 * save or load and after a reset, and is re-enabled after setting notes, a refused save or load,
 * or an error. UpdateBrowser fills the navigator arguments with the currently loaded project. The
 * top-level directories follow the current model from the capabilities viewer, and a LoadEnd
 * callback clears the load argument that a load sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

// ReSharper disable InconsistentNaming

namespace PRIRORA.ProjectLib
{
    public class ProjectsBrowserCommandHandler : FileBrowserCommandHandler, IProjectCallback
    {
        public class NameCreator : DisplayNameCreator
        {
            public override void MakeDisplayName(DirItem di)
            {
                // LastIndexOf gives -1 when the item name has no dot.
                SetNameAndExtension(di, di.ItemName.LastIndexOf('.'));
                // Directories show their item name; files show the display name from their
                // metadata.
                di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
            }
        }

        readonly FileCommandBlockingDialogLauncher m_blockingDialog = new FileCommandBlockingDialogLauncher();

        public ProjectsBrowserCommandHandler(IFileBrowserDisplayHandler handler, DisplayNameCreator dnc)
            : base(handler, dnc, true)
        {
            // UpdateBrowser casts m_guiData to ProjectNavigatorAssignerArgs, so it must keep this
            // type.
            m_guiData = new ProjectNavigatorAssignerArgs { BrowserIsEnabled = true };        
            UserTopLevelDir = SystemFilePaths.UserProjectsDir;

            // Both panes start on the user data drive.
            ChangeDisk(BrowserPaneType.Left, FileSystemFuncs.DiskMgr.UserDataDriveName);
            ChangeDisk(BrowserPaneType.Right, FileSystemFuncs.DiskMgr.UserDataDriveName);

            MdReader = new ProjectMetadataReader();
            CommandInProgressChanged += OnCommandInProgress;
            // Called once directly so SystemTopLevelDir and UserTemplatesTopLevelDir are set
            // before any model change event arrives.
            UpdateTopLevelDirs(null, EventArgs.Empty);
            SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.ValueChanged += UpdateTopLevelDirs;
            // Registers for LoadEnd so the load argument added before a load is cleared once the
            // load ends.
            Singleton<Project>.Instance.Server.Callbacks.AddCallback(CallbackOpType.LoadEnd, this);
        }

        public override void InputFromDisplay(ValueEventArgs e)
        {
            // Cleared on every input; only SetNotes sets it again here.
            m_highlightedPath = null;

            if (e is FileCmdAssignerArgs)
            {
                base.InputFromDisplay(e);
                return;
            }

            var projCmd = e as ProjectCmdAssignerArgs;
            if (projCmd != null)
            {
                // Stays false for ResetAll and for a save or load that was launched, leaving the
                // browser disabled; set true for SetNotes, a refused save or load, or any
                // exception.
                var unlockUi = false;

                try
                {
                    switch (projCmd.ProjCmd)
                    {
                        case ProjectCommand.SaveAll:
                        case ProjectCommand.LoadAll:
                            unlockUi = !ExecuteSaveOrLoad(projCmd.ProjCmd, projCmd.PathArgument, projCmd.OriginInfoStr, projCmd.StringArgument);
                            break;
                        case ProjectCommand.ResetAll:
                            Singleton<Project>.Instance.Server.UserClearAll(projCmd.OriginInfoStr);
                            break;
                        case ProjectCommand.SetNotes:
                            Singleton<Project>.Instance.Server.UserSetProjectNotes(projCmd.PathArgument, projCmd.StringArgument, projCmd.OriginInfoStr);
                            m_highlightedPath = projCmd.PathArgument;
                            unlockUi = true;
                            break;
                        default:
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Bad Project command '{0}'", projCmd.ProjCmd);
                            // Thrown inside the try, so it ends in the catch: the error is
                            // reported and the UI re-enabled.
                            throw new ProjectCommandException("Unknown user command");
                    }

                    // The left pane is always refreshed; the right one only when
                    // m_sendBothLeftAndRight is set and right-pane info exists.
                    CallDirChanged(m_leftBrowseDirInfo.CurPos.FullName);
                    if (m_sendBothLeftAndRight && m_rightBrowseDirInfo != null)
                        CallDirChanged(m_rightBrowseDirInfo.CurPos.FullName);
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Input(ProjectCmdAssignerArgs): Exception {0}", ex);
                    unlockUi = true;
                    ReportError("Error during showfile command processing!");
                }
                finally
                {
                    SetBrowserUiEnabled(unlockUi);
                }
            }
        }

        private bool ExecuteSaveOrLoad(ProjectCommand projCmd, string filePath, string originInfo, string projNotes)
        {
            // Refused while the server is restoring clients; returning false makes the caller
            // re-enable the UI.
            if (Singleton<Project>.Instance.Server.ActiveRestoreInProgress)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("Cannot launch {0} if client(s) are being restored!", projCmd));
                ReportError("Unable to complete this " + projCmd.ToDescription() + " command as there are some clients being restored.");
                return false;
            }

            switch (projCmd)
            {
                case ProjectCommand.SaveAll:
                    Singleton<Project>.Instance.Server.UserSaveAll(EnsureShowExtension(filePath), originInfo);
                    break;
                case ProjectCommand.LoadAll:
                    // The notes are passed as a load argument ahead of the load and cleared in
                    // DoCallback on LoadEnd.
                    Singleton<Project>.Instance.Server.AddLoadArgument(projNotes);
                    Singleton<Project>.Instance.Server.UserLoadAll(EnsureShowExtension(filePath), originInfo);
                    break;
                default:
                    throw new ArgumentException("Bad cmd: " + projCmd);
            }

            return true;
        }

        protected override string GetBrowseLimit(DirItem item)
        {
            // Regardless of users, templates can be browsed or saved into from any users profile
            if (item.ItemFullPath.StartsWith(UserTemplatesTopLevelDir))
                return UserTemplatesTopLevelDir;

            // UpdateBrowser also uses this method to set the browse limit of the current project.
            return base.GetBrowseLimit(item);
        }

        protected override List<string> GetExtensionFilterList()
        {
            // Only .show files are listed.
            return new List<string> { ".show" };
        }

        private string EnsureShowExtension(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)) throw new ProjectCommandException("Invalid file name");
            // Null or whitespace names are rejected; a path that fails ProjectExtensionValid, such
            // as "Gig", is passed on as "Gig.show", and a path that passes is unchanged.
            return SystemFilePaths.ProjectExtensionValid(filePath) ? filePath : (filePath + ".show");
        }


        //Update the settings for all browsers with the current project
        public override void UpdateBrowser()
        {
            // Failures are logged and reported to the user rather than thrown.
            try
            {
                var navArgs = m_guiData as ProjectNavigatorAssignerArgs;
                if (navArgs != null)
                {
                    navArgs.CurrentProjectValid = Singleton<Project>.Instance.Server.State.ProjectPathValid;
                    // Reset first so it stays null when the project path is invalid or has no
                    // directory.
                    navArgs.CurrentProject = null;
                    if (navArgs.CurrentProjectValid)
                    {
                        // DirectoryName is null for a root path, in which case no current project
                        // is set.
                        var parents = new FileInfo(Singleton<Project>.Instance.Server.State.ProjectPath);
                        if (parents.DirectoryName != null)
                        {
                            navArgs.CurrentProject = FileSystemFuncs.GetDirItem(parents);
                            navArgs.CurrentProject.ItemMetaData = new FileMetadata()
                            {
                                Notes = Singleton<Project>.Instance.Server.State.ProjectNotes,
                                SystemInfo = Singleton<Project>.Instance.Server.State.Metadata.SystemInfoStr,
                                DisplayName = Singleton<Project>.Instance.Server.State.Metadata.Name
                            };
                            DisplayNameCreator.MakeDisplayName(navArgs.CurrentProject);

                            // A substring test: the project counts as a template when its
                            // directory contains the system projects or user template projects
                            // directory.
                            navArgs.CurrentProjectIsTemplate = parents.DirectoryName.Contains(SystemFilePaths.SystemProjectsDir) 
                                || parents.DirectoryName.Contains(SystemFilePaths.UserTemplateProjectsDir);
                            navArgs.CurrentProject.UpdateBrowseLimit(GetBrowseLimit(navArgs.CurrentProject));
                        }
                    }
                }

                base.UpdateBrowser();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateBrowser: Exception {0}", e);
                ReportError("Error during browser update!");
            }
        }

        public void SetHighlightedFilePath(string path)
        {
            m_highlightedPath = path;
        }

        private void UpdateTopLevelDirs(object sender, EventArgs e)
        {
            // Both directories get the current model's string as a subfolder; this runs again on
            // every model change.
            SystemTopLevelDir = Path.Combine(SystemFilePaths.SystemProjectsDir, SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue().ToString());
            UserTemplatesTopLevelDir = Path.Combine(SystemFilePaths.UserTemplateProjectsDir, SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue().ToString());

            //If that directory does not exist, create it for the UI
            try
            {
                // CreateDirectory does nothing when the directory exists; a failure is only
                // logged.
                Directory.CreateDirectory(UserTemplatesTopLevelDir);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("Unable to create user templates top-level directory with {0}", ex));
            }
        }

        private void OnCommandInProgress(object sender, CommandProgressEventArgs a)
        {
            m_blockingDialog.SetCommandInProgress(a.Command);
        }

        void IProjectCallback.DoCallback(ProxyClientDetails proxyClientInfo, CallbackOpType op)
        {
            // Only LoadEnd clears the load argument; other operations are ignored.
            if (op == CallbackOpType.LoadEnd)
                Singleton<Project>.Instance.Server.ClearLoadArgument();
        }
    }
}
