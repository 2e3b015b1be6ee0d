/*
 * Keeps a left and an optional right file-browser pane, each pointed at a directory inside a limit
 * directory, and runs file commands that arrive from the display. A command enters through
 * InputFromDisplay and ExecuteFileCommand sends it either to pane navigation or to a
 * FileSystemFuncs operation. UpdateBrowser then rebuilds m_guiData pane by pane and sends it, and
 * DirUpdated tells other listeners which directories may have changed. Pane state, the pending
 * highlight path and m_guiData are shared with the disk add/remove callbacks, and every one of
 * these paths takes m_lock. The refresh needs m_guiData, MdReader and the top-level directory
 * properties set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using String = System.String;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
	// ReSharper disable InconsistentNaming

	public abstract class FileBrowserCommandHandler
    {
        // ReSharper restore InconsistentNaming
		public delegate void DirectoryContentsUpdatedHandler(Object source, String dir);

		/// <summary>
		/// Static, so every handler instance writes to the same trace source.
		/// </summary>
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileBrowserCommandHandler", SourceLevels.Information);

        /// <summary>
        /// Guards the pane state, m_guiData and the highlight path. The .NET lock is reentrant, so
        /// callers already holding it can still call UpdateBrowser, which locks again.
        /// </summary>
        protected readonly Object m_lock = new Object();
        /// <summary>
        /// Current position and limit of the left pane. It is replaced rather than edited by
        /// navigation commands.
        /// </summary>
        protected LimitDirInfo m_leftBrowseDirInfo;
        /// <summary>
        /// Used only when m_sendBothLeftAndRight is true, apart from explicit right-pane commands.
        /// </summary>
        protected LimitDirInfo m_rightBrowseDirInfo;
        /// <summary>
        /// Consumed by the next left-pane refresh and cleared whether or not a matching item is
        /// found.
        /// </summary>
        protected String m_highlightedPath;                        // path to highlight next time a dir is instantiated
        /// <summary>
        /// Reused between refreshes. UpdateLeftPane and UpdateRightPane overwrite its fields but
        /// never create it, so it must exist before the first UpdateBrowser.
        /// </summary>
        protected FileNavigatorAssignerArgs m_guiData;
        /// <summary>
        /// When false, the right pane is neither refreshed, sent, reported through DirUpdated nor
        /// checked on disk removal.
        /// </summary>
        protected readonly Boolean m_sendBothLeftAndRight;
        // ReSharper disable once InconsistentNaming
        public DirectoryContentsUpdatedHandler DirUpdated;
        /// <summary>
        /// While false, refreshes still rebuild m_guiData but nothing is sent to the display.
        /// </summary>
        protected Boolean m_browserUiEnabled = true;

		/// <summary>
		/// Extensions such as ".txt". They become "*.txt" search patterns and are also passed as
		/// the filter for copy and move.
		/// </summary>
		protected abstract List<String> GetExtensionFilterList();


		protected IFileBrowserDisplayHandler DisplayHandler { get; private set; }
		protected DisplayNameCreator DisplayNameCreator { get; }

		/// <summary>
		/// Pairs of path and label that Delete, Move and Rename receive. It is null when no active
		/// path is set.
		/// </summary>
		protected IEnumerable<Tuple<String, String>> BannedPathsInfo { get; set; }

		protected FileBrowserCommandHandler(IFileBrowserDisplayHandler displayHandler, DisplayNameCreator dnc, Boolean sendBothLeftAndRight)
        {
            DisplayHandler = displayHandler;
			DisplayNameCreator = dnc;
            m_sendBothLeftAndRight = sendBothLeftAndRight;

            // Subscribes to the shared disk manager, so adding or removing a disk refreshes this
            // browser.
            FileSystemFuncs.DiskMgr.DiskAddHandler += OnDiskAdded;

            FileSystemFuncs.DiskMgr.DiskRemHandler += OnDiskRemoved;
        }

        #region Member variables

        protected String UserTopLevelDir { get; set; }
        protected String SystemTopLevelDir { get; set; }
        protected String UserTemplatesTopLevelDir { get; set; }
        protected FileMetadataReader MdReader { get; set; }

        #endregion

        #region Events

        // ReSharper disable once InconsistentNaming
        public EventHandler<CommandProgressEventArgs> CommandInProgressChanged;

        #endregion

        /// <summary>
        /// A null or whitespace path clears the list. Otherwise it holds exactly one entry,
        /// labelled "Active showfile", replacing any earlier one.
        /// </summary>
        public void UpdateBannedPaths(String activeShowfilePath)
        {
	        if(String.IsNullOrWhiteSpace(activeShowfilePath))
	        {
		        BannedPathsInfo = null;
	        }
	        else
	        {
				BannedPathsInfo = new List<Tuple<string, string>>
				{
					new Tuple<String, String>(activeShowfilePath, "Active showfile")
				};
	        }
        }

        #region Private helpers (interface update)

        public void DirectoryContentsChanged(Object source, String changeDirPath)
        {
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "DirectoryContentsChanged: '{0}' ", changeDirPath);
            // Changes raised by this same instance are ignored, because InputFromDisplay has
            // already refreshed it before raising DirUpdated.
            if ((source as FileBrowserCommandHandler) == this)
            {
                return;
            }
            lock (m_lock)
            {
				// Ordinal, case-sensitive string equality against each pane's current full path. A
				// change elsewhere leaves the browser untouched.
				if (Path.GetFullPath(changeDirPath).Equals(m_leftBrowseDirInfo.CurPos.FullName) ||
					m_sendBothLeftAndRight && Path.GetFullPath(changeDirPath).Equals(m_rightBrowseDirInfo.CurPos.FullName))
                {
                    UpdateBrowser();
                }
            }
        }

        /// <summary> Disables sending data to the controller (good to use when updating the UI from local file changes). </summary>
		public void SetBrowserUiEnabled(Boolean uiIsEnabled)
        {
            lock (m_lock)
            {
                // Acts only on a real change, so repeated calls with the same value send nothing.
                if (m_browserUiEnabled != uiIsEnabled)
                {
                    m_browserUiEnabled = uiIsEnabled;
                    if (m_browserUiEnabled)
                    {
                        // Re-enabling does a full refresh, because updates made while disabled
                        // were never sent.
                        UpdateBrowser();
                    }
                    else
                    {
						// Disabling sends a fresh args object that carries only the flag, not the
						// current listing.
						DisplayHandler.SendBrowseData(new FileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled });
                    }
                }
            }
        }

        public virtual void UpdateBrowser()
        {
            lock (m_lock)
            {
                // Any failure while listing or sending is logged, and the user sees one generic
                // message. ReportError also drops the pending highlight.
                try
                {
                    UpdateLeftPane();
                    if (m_sendBothLeftAndRight)
                    {
                        UpdateRightPane();
                    }
                    if (m_browserUiEnabled)
                    {
                        DisplayHandler.SendBrowseData(m_guiData);
                    }
                }
                catch (Exception ioe)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateBrowser: Exception {0}", ioe);
                    ReportError("Error updating browser!");
                }
            }
        }

        #endregion

        #region Helper functions

        private void UpdateLeftPane()
        {
            // Runs first so that a current directory deleted since the last refresh falls back to
            // the limit before it is listed.
            UpdateDirInfo(ref m_leftBrowseDirInfo);
            m_guiData.LhsBrowseDir = FileSystemFuncs.GetDirItem(m_leftBrowseDirInfo.CurPos);
            // Restricts upward navigation in the display to the top-level directory that contains
            // this path.
            m_guiData.LhsBrowseDir.UpdateBrowseLimit(GetBrowseLimit(m_guiData.LhsBrowseDir));
            m_guiData.LhsDirItems = FileSystemFuncs.GetDirContents(m_leftBrowseDirInfo, GetExtensionSearchPatterns());
            ReadMetadata(m_guiData.LhsDirItems);
            m_guiData.AvailableLhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();
            // Highlighting is applied only to left-pane items.
            HighlightPendingPath();

            // Display names are made last, after metadata has been attached to each item.
            m_guiData.LhsDirItems.ForEach(DisplayNameCreator.MakeDisplayName);
        }

        private IEnumerable<String> GetExtensionSearchPatterns()
        {
            // An empty filter list gives no patterns at all.
            return GetExtensionFilterList().Select(extension => "*" + extension);
        }

		private void HighlightPendingPath()
		{
			if (String.IsNullOrWhiteSpace(m_highlightedPath))
			{
				return;
			}

			// Matches on exact full-path equality. If no listed item matches, nothing is
			// highlighted.
			var targetDir = m_guiData.LhsDirItems.FirstOrDefault(IsHighlightedItem);
			if (targetDir != null)
			{
				targetDir.IsServerHighlighted = true;
			}

			m_highlightedPath = null;
		}

		private void UpdateRightPane()
        {
            UpdateDirInfo(ref m_rightBrowseDirInfo);
            m_guiData.RhsBrowseDir = FileSystemFuncs.GetDirItem(m_rightBrowseDirInfo.CurPos);
            m_guiData.RhsBrowseDir.UpdateBrowseLimit(GetBrowseLimit(m_guiData.RhsBrowseDir));
            m_guiData.RhsDirItems = FileSystemFuncs.GetDirContents(m_rightBrowseDirInfo, GetExtensionSearchPatterns());
            ReadMetadata(m_guiData.RhsDirItems);
            m_guiData.AvailableRhsDrives = FileSystemFuncs.DiskMgr.GetAvailableDrives();

            m_guiData.RhsDirItems.ForEach(DisplayNameCreator.MakeDisplayName);
        }

        private void ReadMetadata(IEnumerable<DirItem> itemList)
        {
            foreach (DirItem updateItem in itemList)
            {
                // MdReader must be set, or every refresh that lists items fails.
                updateItem.ItemMetaData = MdReader.GetMetadata(updateItem);
            }
        }

        #region Actions
        public virtual void InputFromDisplay(ValueEventArgs valEvArg)
        {
            // Arguments of any other type are logged and dropped without a refresh.
            if (!(valEvArg is FileCmdAssignerArgs fileOp))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "InputFromDisplay: invalid argument.");
                return;
            }

            try
            {
                // Also throws InvalidOperationException when a command needs FirstArgument but it
                // is empty; the general catch below reports that.
                ExecuteFileCommand(fileOp);
            }
            catch (FileOpException fe)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "FileOpException during file op {0}", fe);
                // A FileOpException message is shown to the user as is. Any other exception gets
                // the generic text.
                ReportError(fe.Message);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Exception during file op {0}", e);
                ReportError("Error during file command!");
            }
            finally
            {
                // A null command tells listeners that no command is running any more, even after a
                // failure.
                OnCommandInProgress(null);
            }

            // Runs after failed commands too, so the display always reflects the disk as it is
            // now.
            UpdateBrowser();

            CallDirChanged(m_leftBrowseDirInfo.CurPos.FullName);
            if (m_sendBothLeftAndRight)
            {
	            CallDirChanged(m_rightBrowseDirInfo.CurPos.FullName);
            }
        }

        private void OnCommandInProgress(FileCommand? operation)
        {
			try
			{
				// Listener exceptions are logged and swallowed, so a failing subscriber cannot
				// abort or hide the file command.
				CommandInProgressChanged?.Invoke(this, new CommandProgressEventArgs(operation));
			}
			catch (Exception eventFirerException)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Exception during OnCommandInProgress {0}", eventFirerException);
			}
		}

        private void ExecuteFileCommand(FileCmdAssignerArgs fileOp)
		{
			// Announced before the switch, so listeners see the command even if it throws at once.
			OnCommandInProgress(fileOp.FileCmd);
            switch (fileOp.FileCmd)
            {
                case FileCommand.ChangeDir:
                    // An empty path means moving up one level. Any other path changes into that
                    // directory.
                    ChangeDir(fileOp.PaneType, fileOp.FirstArgument.First());
                    break;
                case FileCommand.ChangeDisk:
                    ChangeDisk(fileOp.PaneType, GetRootDir(fileOp.FirstArgument.First()));
                    break;
                case FileCommand.ExitDir:
                    // The new pane is limited to the mapped root of the exited path's drive, with
                    // its current position at that path. SecondArgument, when given, is a name
                    // inside it to highlight.
                    m_leftBrowseDirInfo = ExitPane(fileOp.FirstArgument.First());
                    m_highlightedPath = fileOp.SecondArgument == null ? null : Path.Combine(fileOp.FirstArgument.First(), fileOp.SecondArgument);
                    break;
                case FileCommand.NavigateSysTemplates:
                    NavigateTo(fileOp.PaneType, SystemTopLevelDir);
                    break;
                case FileCommand.NavigateUserTemplates:
                    NavigateTo(fileOp.PaneType, UserTemplatesTopLevelDir);
                    break;
                case FileCommand.NavigateUserData:
                    NavigateTo(fileOp.PaneType, UserTopLevelDir);
                    break;
                case FileCommand.Delete:
                    FileSystemFuncs.UserDeleteFiles(fileOp.FirstArgument, BannedPathsInfo);
                    break;
                case FileCommand.Copy:
                    FileSystemFuncs.UserCopyFiles(fileOp.FirstArgument, fileOp.SecondArgument, GetExtensionFilterList());
                    break;
                case FileCommand.Move:
                    FileSystemFuncs.UserMoveFiles(fileOp.FirstArgument, fileOp.SecondArgument, BannedPathsInfo, GetExtensionFilterList());
                    break;
                case FileCommand.NewFolder:
                    // Highlights the folder just created on the next refresh.
                    m_highlightedPath = FileSystemFuncs.UserCreateNewFolder(fileOp.FirstArgument.First()).FullName;
                    break;
                case FileCommand.Rename:
                    FileSystemFuncs.UserRenamePath(fileOp.FirstArgument.First(),
                                                  fileOp.SecondArgument,
                                                  BannedPathsInfo);
                    break;
                case FileCommand.SetAttributes:
                    FileSystemFuncs.UserSetAttributes(fileOp.FirstArgument, fileOp.Attributes);
                    break;
                default:
					// The progress event still ends with null through InputFromDisplay's finally
					// block.
					s_trace.TraceEvent(TraceEventType.Error, 0, "Error, Unhandled FileCommand '{0}'", fileOp.FileCmd);
                    break;
            }
        }

        /// <summary>
        /// Only first characters are compared, and the user drive is checked before the system
        /// drive. For example, "U:" maps to UserTopLevelDir when UserDataDriveName starts with 'U'.
        /// An unmatched name is returned unchanged, and an empty name throws.
        /// </summary>
        protected virtual String GetRootDir(String diskName)
        {
            return diskName[0] == FileSystemFuncs.DiskMgr.UserDataDriveName[0] ? UserTopLevelDir :
                diskName[0] == FileSystemFuncs.DiskMgr.SystemDataDriveName[0] ? SystemTopLevelDir : diskName;
        }

        protected virtual String GetBrowseLimit(DirItem item)
        {
            // System top-level is tested first. A path under neither top-level directory is
            // limited to its own drive root.
            return item.ItemFullPath.StartsWith(SystemTopLevelDir) ? SystemTopLevelDir :
                item.ItemFullPath.StartsWith(UserTopLevelDir) ? UserTopLevelDir : item.ItemRoot;
        }

        private void ChangeDir(BrowserPaneType pane, String path)
        {
            var curDirInfo = GetPaneDirInfo(pane);
            // Both the new position and the limit come from FileSystemFuncs. The current pane info
            // is the starting point.
            curDirInfo = String.IsNullOrEmpty(path) ? FileSystemFuncs.AscendBrowseDir(curDirInfo) : FileSystemFuncs.ChangeBrowseDir(curDirInfo, path, false);
            SetPaneDirInfo(pane, curDirInfo);
        }

        private void NavigateTo(BrowserPaneType pane, String dirName)
        {
            var desiredDir = GetPaneDirInfo(pane);
            // Uses the target as both the limit and the position, so the pane is confined to that
            // top-level directory.
            desiredDir = SetAndCheckNewLimitDirInfo(desiredDir, dirName, dirName);
            SetPaneDirInfo(pane, desiredDir);
        }

        private void SetPaneDirInfo(BrowserPaneType pane, LimitDirInfo curDirInfo)
        {
            // Any pane value other than Left writes to the right pane.
            if (pane == BrowserPaneType.Left)
            {
                m_leftBrowseDirInfo = curDirInfo;
            }
            else
            {
                m_rightBrowseDirInfo = curDirInfo;
            }
        }

        private LimitDirInfo GetPaneDirInfo(BrowserPaneType pane)
        {
            return pane == BrowserPaneType.Left ? m_leftBrowseDirInfo : m_rightBrowseDirInfo;
        }

        /// <summary>
        /// Never throws. Empty strings, a missing directory or any construction error leave the
        /// previous pane info in place, with a logged warning or error.
        /// </summary>
        private LimitDirInfo SetAndCheckNewLimitDirInfo(LimitDirInfo prevDirInfo, String newLimit, String newPath)
        {
            if (String.IsNullOrWhiteSpace(newPath))
            {
				s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: the new current path was not a valid string");
                return prevDirInfo;
            }
            if (String.IsNullOrWhiteSpace(newLimit))
            {
				s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: the new limit path was not a valid string");
                return prevDirInfo;
            }

            try
            {
                var currentDir = new LimitDirInfo(newPath, newLimit);

                // Both directories must exist, or the pane would be left pointing at nothing.
                if (currentDir.CurPos.Exists && currentDir.Limit.Exists)
                {
                    return currentDir;
                }

				s_trace.TraceEvent(TraceEventType.Warning, 0, "SetAndCheckNewLimitDirInfo: Non existent directory when checking: {0}", currentDir);
                return prevDirInfo;
            }
            catch (Exception e)
            {
				s_trace.TraceEvent(TraceEventType.Error, 0, "SetAndCheckNewLimitDirInfo: Cannot switch {0}", e);
                return prevDirInfo;
            }
        }

        private void OnDiskAdded(String diskName) // Disk added
        {
            lock (m_lock)
            {
                UpdateBrowser();
            }
        }

        private void OnDiskRemoved(String diskName)
        {
            lock (m_lock)
            {
                // Substring match against the root name: for example, removing "E:" matches root
                // "E:\". That pane moves to the user data drive, which GetRootDir maps to
                // UserTopLevelDir.
                if (m_leftBrowseDirInfo.CurPos.Root.Name.Contains(diskName))
                {
                    ChangeDisk(BrowserPaneType.Left, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                if (m_sendBothLeftAndRight && m_rightBrowseDirInfo.CurPos.Root.Name.Contains(diskName))
                {
                    ChangeDisk(BrowserPaneType.Right, FileSystemFuncs.DiskMgr.UserDataDriveName);
                }

                UpdateBrowser();
            }
        }

        /// <summary>
        /// Position and limit both become the mapped root, so a pane that changes disk starts at
        /// that disk's top.
        /// </summary>
        protected void ChangeDisk(BrowserPaneType pane, String drivePath)
		{
			if (pane == BrowserPaneType.Left)
			{
				m_leftBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
				return;
			}
			m_rightBrowseDirInfo = new LimitDirInfo(GetRootDir(drivePath), GetRootDir(drivePath));
		}

        private LimitDirInfo ExitPane(String dirPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(dirPath);
            // For example, a path on the user data drive gets limit UserTopLevelDir, while the
            // position stays at the given path itself. Both values come from GetRootDir.
            return new LimitDirInfo(GetRootDir(dInfo.Root.Name), GetRootDir(dInfo.Root.Name)) { CurPos = dInfo };
        }
        #endregion

        protected void ReportError(String errorString)
        {
            // Clears the pending highlight so that a failed command does not highlight anything on
            // the next refresh.
            m_highlightedPath = null;
            DisplayHandler.ReportError(errorString);
        }

        protected void UpdateDirInfo(ref LimitDirInfo curDi)
        {
            // Refreshes both because DirectoryInfo caches Exists, which could otherwise report a
            // deleted directory as present.
            curDi.CurPos.Refresh();
            curDi.Limit.Refresh();
            if (!curDi.CurPos.Exists)
            {
                // The limit itself is not checked here. A missing limit only shows up when the
                // listing fails.
                curDi.CurPos = curDi.Limit;
            }
        }

        protected void CallDirChanged(String path)
        {
            // Invoked on the calling thread while no lock is held when called from
            // InputFromDisplay.
            DirUpdated?.Invoke(this, path);
        }
		#endregion
		private Boolean IsHighlightedItem(DirItem item)
		{
			// Ordinal, case-sensitive comparison with the path set by ExitDir or NewFolder.
			return item.ItemFullPath.Equals(m_highlightedPath);
		}
    }
}
