/*
 * Tracks the current project (show) file: its metadata, path, user notes and last save status, all
 * guarded by one lock object. Metadata is persisted to PrjState.xml and notes to Notes.xml in the
 * project directory. LoadProjectInfoFromDisk restores both at startup. Completed save-as, load-all
 * and clear-all commands reach OnCommandEvent and replace or clear the state. Each change raises
 * MetadataChanged, and also CurrentProjectPathChanged plus a display update when the path differs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.StatusBarLib;

using System;
using PRIRORA.Severity;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// This class maintains state info about the current project - in particular its file path and notes
    /// </summary>
    public class ProjectState
    {
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("ProjectState", SourceLevels.Warning);
        /// <summary>
        /// Publishes the current project path to displays. It starts as an empty string and is
        /// updated only in CallProjectPathChanged.
        /// </summary>
        private readonly ProjectStatusAssignerFunction<TextValueEventArgs> _currentProjectPathAssigner;

        public ProjectState(NotesHelper notesHelper)
        {
            _notesHelper = notesHelper;
            _notesHelper.UserNotesChanged += OnUserNotesChanged;
            // If the directory cannot be created, the error is logged and both file fields stay
            // null. LoadProjectInfoFromDisk checks for that null and treats it as no saved
            // project.
            try
            {
                DirectoryInfo dir = Directory.CreateDirectory(SystemFilePaths.ProjectDir);
                _projectStateFileInfo = new FileInfo(Path.Combine(dir.FullName, "PrjState.xml"));
                _projectNotesFilePath = Path.Combine(dir.FullName, "Notes.xml");
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, "Unable to create project directory with {0}", e);
            }

            _currentProjectPathAssigner = new ProjectStatusAssignerFunction<TextValueEventArgs>("CurrentShowfilePath",
                AssignerRegularity.Regular, 0, 0,
                new TextValueEventArgs(string.Empty), DisplayAs.Text);

            // Copy notifications are used to warn when the current show file is copied before its
            // latest changes are saved.
            FileSystemFuncs.UserCopyOperationEvent += OnUserCopyFinishFileChange;

        }

        private void OnUserNotesChanged(object sender, NotesHelper.UserNotesChangedEventArgs args)
        {
            lock (_guiTag)
            {
                // Notes edits count only for the archive that is currently loaded. Edits for any
                // other zip path are ignored. Accepted notes are also written to Notes.xml so
                // LoadProjectInfoFromDisk can restore them.
                if (_currentProjectMetadata != null && _currentProjectMetadata.FullPathOnDisk == args.ZipFilePath)
                {
                    _currentUserNotes = args.Notes;
                    _notesHelper.WriteUserNotesToXmlFile(_projectNotesFilePath, _currentUserNotes);
                }
            }
        }

        private void OnUserCopyFinishFileChange(IEnumerable<string> a)
        {
            // ProjectPathValid takes the lock on its own and checks that the file exists.
            // ProjectPath inside the lock takes it again on the same thread, which C# lock allows.
            if (ProjectPathValid)
            {
                lock (_guiTag)
                {
                    if (a.Contains(ProjectPath))
                    {
                        // Any save status other than FullCompleted counts as unsaved, so the
                        // warning is shown.
                        if (_currentProjectSaveStatus != SaveStatus.FullCompleted)
                        {
                            StatusBar.SendMessage(new WarningMsgEventArgs("The current show was copied, but the latest changes have not been saved to it.",
                                MsgAssignerArgs.StatusMessageDuration.Long));
                        }
                    }
                }
            }
        }

        public ProjectMetadata Metadata
        {
            get
            {
                lock (_guiTag)
                {
                    // Never returns null: with no project loaded it returns a fresh empty
                    // ProjectMetadata, and changes to that object are not kept.
                    return _currentProjectMetadata ?? new ProjectMetadata();
                }
            }
        }

        // The path of the current project (show) file
        public string ProjectPath
        {
            get
            {
                lock (_guiTag)
                {
                    {
                        // An empty string stands for no project loaded.
                        return (_currentProjectMetadata != null) ? _currentProjectMetadata.FullPathOnDisk : "";
                    }
                }
            }
        }

        public bool ProjectPathValid
        {
            get
            {
                lock (_guiTag)
                {
                    {
                        // The path must also exist on disk at call time, so a project can have a
                        // path that is not valid, for example after the file was deleted.
                        return (_currentProjectMetadata != null) && File.Exists(_currentProjectMetadata.FullPathOnDisk);
                    }
                }
            }
        }

        // The current notes for the show - whether started from scratch, loaded
        // from an empty project file, or an existing project file
        public string ProjectNotes
        {
            get
            {
                lock (_guiTag)
                {
                    return _currentUserNotes ?? "";
                }
            }
        }

        public List<ProxyClientDetails> GetCurClientMetadata()
        {
            lock (_guiTag)
            {
                var res = new List<ProxyClientDetails>();
                if (_currentProjectMetadata != null)
                {
                    // Each saved client is wrapped in a new ProxyClientDetails, so the caller gets
                    // its own list, which is empty when no project is loaded.
                    _currentProjectMetadata.SavedClients.ForEach(pcm => res.Add(new ProxyClientDetails(pcm)));
                }

                return res;
            }
        }

        private void SetNewProjectMetadata(string pathOnDisk, ProjectMetadata metadata)
        {
            // A null path is rejected before any state is touched.
            if (pathOnDisk == null)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "SetNewProjectMetadata: null path");
                throw new ProjectCommandException("Bad Metadata path");
            }

            // Captured before the lock so the path event below can compare old and new paths.
            var oldProjectPath = ProjectPath;
            lock (_guiTag)
            {
                try
                {
                    _currentProjectMetadata = metadata;
                    // The stored path is replaced with the path the command actually wrote or
                    // read. The timestamp is corrected before serializing, so PrjState.xml never
                    // holds a future save time.
                    _currentProjectMetadata.FullPathOnDisk = pathOnDisk;
                    CheckAndCorrectMetadataTimeStamp();
                    FileSerializableObject<ProjectMetadata>.SerializeViaXmlSerializer(_currentProjectMetadata, _projectStateFileInfo.FullName);
                    _trace.TraceEvent(TraceEventType.Information, 0,
                        "SetNewProjectMetadata: active project path is now '{0}'", _currentProjectMetadata.FullPathOnDisk);
                    UpdateUserNotesForNewArchive();
                }
                catch (Exception e)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "SetNewProjectMetadata: error during metadata write: {0}", e);
                    // Rethrowing skips the change events below, but the finally block still clears
                    // the background.
                    throw;
                }
                finally
                {
                    // A new project was loaded - blow away any background that may have loaded into the scene since launch
                    Singleton<Project>.Instance.Server.Background.ClearBackgroundData();
                }
            }

            // Raised after the lock is released, so handlers do not run while holding _guiTag.
            CallMetadataChanged();
            // Re-saving to the same path raises only MetadataChanged. A different path also
            // updates path listeners and displays.
            if (oldProjectPath != pathOnDisk)
            {
                CallProjectPathChanged();
            }
        }

        private void CheckAndCorrectMetadataTimeStamp()
        {
// If last save time in metadata is in future, reset to minimum - it is sometimes corrupted
            if (_currentProjectMetadata.LastSavedTime > DateTime.Now)
            {
                _trace.TraceEvent(TraceEventType.Warning, 0,
                    $"CheckAndCorrectMetadataTimeStamp: resetting the save time of metadata from \"{_currentProjectMetadata.FullPathOnDisk}\" as it is in the future ({_currentProjectMetadata.LastSavedTime}).");
                _currentProjectMetadata.LastSavedTime = DateTime.MinValue;
            }
        }

        public void ClearProjectData()
        {
            lock (_guiTag)
            {
                _currentProjectMetadata = null;
                _currentUserNotes = "";
                try
                {
                    // Deleting the state file means the next LoadProjectInfoFromDisk finds no
                    // startup project. On failure, the error is logged and rethrown, so the change
                    // events are skipped.
                    _projectStateFileInfo.Delete();
                }
                catch (Exception e)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "ClearProjectData failed with {0}", e);
                    throw;
                }
                finally
                {
                    Singleton<Project>.Instance.Server.Background.ClearBackgroundData();
                }
            }

            CallMetadataChanged();
            // Raised even when the path was already empty.
            CallProjectPathChanged();
        }

        public void LoadProjectInfoFromDisk()
        {
            string oldProjectPath = (_currentProjectMetadata != null) ? _currentProjectMetadata.FullPathOnDisk : String.Empty;
            string newProjectPath = String.Empty;
            lock (_guiTag)
            {
                try
                {
                    if (_projectStateFileInfo != null && _projectStateFileInfo.Exists)
                    {
                        // FileInfo caches Exists, so Refresh re-reads the disk state before the
                        // inner check. If the file vanished in between, the previously held
                        // metadata is kept.
                        _projectStateFileInfo.Refresh();
                        if (_projectStateFileInfo.Exists)
                        {
                            _currentProjectMetadata = FileSerializableObject<ProjectMetadata>.DeserializeViaXmlSerializer(_projectStateFileInfo.FullName);
                        }

                        if (_currentProjectMetadata != null)
                        {
                            newProjectPath = _currentProjectMetadata.FullPathOnDisk;
                            CheckAndCorrectMetadataTimeStamp();
                        }

                        // Notes are read whenever the state file was seen, even if deserialization
                        // produced no metadata.
                        _currentUserNotes = _notesHelper.ReadUserNotesFromXmlFile(_projectNotesFilePath);
                    }
                    else
                    {
                        _trace.TraceEvent(TraceEventType.Information, 0, "LoadProjectInfoFromDisk: no startup project info found.");
                        _currentProjectMetadata = null;
                    }
                }
                catch (Exception e)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "LoadProjectInfoFromDisk failed with {0}", e);
                    // Any read or parse failure leaves no project loaded. The notes keep whatever
                    // value they had.
                    _currentProjectMetadata = null;
                }
            }

            CallMetadataChanged();
            // Example: at a startup with no saved state, old and new paths are both empty, so only
            // MetadataChanged is raised.
            if (oldProjectPath != newProjectPath)
            {
                CallProjectPathChanged();
            }
        }

        public void OnCommandEvent(object sender, ServerCommandDataEventArgs e)
        {
            // Only commands that finished successfully can change the current project.
            if (e.Data.State == CommandState.CommandFinished && e.Data.ExecStatus == WorkStatus.Finished)
            {
                CheckForProjectPathChange(e);
            }
        }


        /// <summary>
        /// These are public delegate fields, not events. Subscribers must use +=, because assigning
        /// with = replaces every existing handler.
        /// </summary>
        public EventHandler<TextValueEventArgs> CurrentProjectPathChanged;

        public EventHandler MetadataChanged;

        public void OnSavedStatusChange(object o, SaveStatusEventArgs e)
        {
            lock (_guiTag)
            {
                // Stored only for the copy warning in OnUserCopyFinishFileChange.
                _currentProjectSaveStatus = e.CurrentSaveStatus;
            }
        }

        private void CheckForProjectPathChange(ServerCommandDataEventArgs e)
        {
            _trace.TraceEvent(TraceEventType.Information, 0, "CheckForProjectPathChange: {0}", e);
            if (e.Data.CmdType == CommandType.SaveConfigurationAs || e.Data.CmdType == CommandType.LoadAllClientsConfiguration
                || e.Data.CmdType == CommandType.ClearAllClientsConfiguration)
            {
                // In the main phase, a result holding both a zip log and metadata sets the new
                // project at that zip path. Without them, only a clear modification clears the
                // project. In any other phase, load-all and clear-all clear the project, while
                // save-as does nothing.
                if (e.Data.ExecPhase == WorkPhase.MainWorkPhase)
                {
                    var zipLogData = e.Data.Result.OfType<ZipOperationLogData>().FirstOrDefault();
                    var metadataWrapper = e.Data.Result.OfType<XmlMetadataWrapper>().FirstOrDefault();
                    if (zipLogData != null && metadataWrapper != null)
                    {
                        SetNewProjectMetadata(zipLogData.ZipFilePath, metadataWrapper.GetMetadata());
                    }
                    else
                    {
                        var clientModLogData = e.Data.Result.OfType<ClientModificationLogData>().FirstOrDefault();
                        if (clientModLogData != null && clientModLogData.ModificationType == Modification.Clear)
                        {
                            ClearProjectData();
                        }
                    }
                }
                else if (e.Data.CmdType == CommandType.LoadAllClientsConfiguration || e.Data.CmdType == CommandType.ClearAllClientsConfiguration)
                {
                    ClearProjectData();
                }
            }
        }

        private void CallProjectPathChanged()
        {
            // Reads ProjectPath at call time. Handler or display exceptions are logged and never
            // reach the caller.
            try
            {
                _trace.TraceEvent(TraceEventType.Information, 0, "CallProjectPathChanged called with path \"{0}\" (valid={1})", ProjectPath, ProjectPathValid);
                var eData = new TextValueEventArgs(ProjectPath);
                CurrentProjectPathChanged?.Invoke(this, eData);
                _currentProjectPathAssigner.SendToDisplays(eData);
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "CallProjectPathChanged failed with {0}", e);
            }
        }

        private void CallMetadataChanged()
        {
            try
            {
                // Handler exceptions are logged and not propagated.
                MetadataChanged?.Invoke(this, new EventArgs());
            }
            catch (Exception e)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, "CallMetadataChanged failed with {0}", e);
            }
        }

        private void UpdateUserNotesForNewArchive()
        {
            // Runs inside the lock from SetNewProjectMetadata; the lock can be taken again on the same
            // thread, so reading ProjectPath here is allowed.
            if (ProjectPathValid)
            {
                // The archive's notes become the current notes and are mirrored to Notes.xml. With
                // an invalid path the notes are emptied and Notes.xml is left as it is.
                _currentUserNotes = _notesHelper.GetUserNotesOnArchive(ProjectPath);
                _notesHelper.WriteUserNotesToXmlFile(_projectNotesFilePath, _currentUserNotes);
            }
            else
            {
                _currentUserNotes = "";
            }
        }

        /// <summary>
        /// Guards the metadata, user notes and save status, which are touched by GUI, command and
        /// file-copy callbacks.
        /// </summary>
        private readonly object _guiTag = new object();
        private readonly FileInfo _projectStateFileInfo;
        private ProjectMetadata _currentProjectMetadata;
        private readonly string _projectNotesFilePath;
        private string _currentUserNotes = "";
        private SaveStatus _currentProjectSaveStatus;
        private readonly NotesHelper _notesHelper;
    }
}
