/*
 * Drives a show-file screen made of a file browser with templates, a notes pane, load/save buttons
 * and quick-load controls, turning button commands into project and file commands for the assigner
 * control. Every send passes through SendAssignerCommand, which drops commands while the browser
 * is disabled. Incoming updates arrive in HandleDisplay: file-navigator args refresh the browser,
 * and project-navigator args set the current show text, the Save As defaults and the save target.
 * A load request is kept in _pendingLoadCommand so that the next enabled project update can adjust
 * the templates modes. Highlighting sets the load target and notes item, and model changes repoint
 * the system templates directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ViewModel
{
	public abstract class ShowfilesViewModel : FileBrowserAssignerViewModel
	{
		/// <summary>
		/// Passed to the file browser at construction and reused by UpdateSaveAsNames to turn the
		/// current project into a node view model.
		/// </summary>
		private readonly FsNodeViewModelCreator _nodeCreator;

		private LoadSaveButtonsViewModel _loadSaveButtons;

		private string _currentShowStr;

		/// <summary>
		/// Set by SendLoadCommand. It is cleared by the first enabled project-navigator update that
		/// sees it, whatever project that update reports.
		/// </summary>
		private ProjectCmdAssignerArgs _pendingLoadCommand;

		/// <summary>
		/// Starts unset, so the constructor's own call sets the system templates path whenever the
		/// current model differs from it.
		/// </summary>
		private Model _currentModel;

		public ShowfilesViewModel()
		{
		    var loadShowCommand = new SimpleCommand { ExecuteDelegate = LoadShow };
		    var loadWithoutDanteRoutesCommand = new SimpleCommand { ExecuteDelegate = LoadShowWithoutDanteRoutes };
		    var loadWithOwnershipOverrideCommand = new SimpleCommand { ExecuteDelegate = LoadShowWithOwnershipOverride };
		    var saveShowCommand = new SimpleCommand { ExecuteDelegate = SaveShow };
		    var saveShowAsCommand = new SimpleCommand { ExecuteDelegate = SaveShowAs };
		    var saveNotesCommand = new SimpleCommand { ExecuteDelegate = SaveNotes };

		    LocateCurShowCommand = new SimpleCommand { ExecuteDelegate = LocateCurrentShow };

			// The file browser is created here before the subscriptions and validation rule below,
			// which all reach through FileBrowser. _nodeCreator is assigned inline so the same
			// instance is shared.
			AddChildren(
				FileBrowser = new ShowfilesFileBrowserViewModel(this, new TemplatesViewModel(this, true), _nodeCreator = new ShowfileFsNodeViewModelCreator(), SystemFilePaths.ProjectFileNameIllegalChars),
                Notes = new FileNotesAndMetadataViewModel(saveNotesCommand),
                LoadSaveButtons = new LoadSaveButtonsViewModel(loadShowCommand, saveShowCommand, saveShowAsCommand, loadWithoutDanteRoutesCommand, loadWithOwnershipOverrideCommand),
				ShowFileQuickLoadsControls = new ShowFileQuickLoadViewModel());
            FileBrowser.LeftFileBrowser.BrowserHighlightNodesChanged += OnBrowserHighlightNodesChanged;
            FileBrowser.LeftFileBrowser.BrowserCheckedNodesChanged += OnBrowserCheckedNodesChanged;
            FileBrowser.Templates.ManageTemplatesModeActiveChanged += OnManageTemplatesModeActiveChanged;
            LoadSaveButtons.SaveAsValidationRules = new List<ValidationRule> { FileBrowser.SaveAsValidationRule };
            // Called once directly so the templates directory matches the model already current
            // before any change event arrives.
            OnCurrentModelChanged(null, EventArgs.Empty);
            SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.ValueChanged += OnCurrentModelChanged;
		}

	    public ShowfilesFileBrowserViewModel FileBrowser { get; private set; }

	    public FileNotesAndMetadataViewModel Notes { get; private set; }

		public ShowFileQuickLoadViewModel ShowFileQuickLoadsControls { get; private set; }

		public LoadSaveButtonsViewModel LoadSaveButtons {
			get { return _loadSaveButtons; }
			private set { _loadSaveButtons = value; }
		}

		public string CurrentShowStr
		{
			get { return _currentShowStr; }
			set
			{
				if (_currentShowStr == value)
				{
					return;
				}
				_currentShowStr = value;
				OnPropertyChanged("CurrentShowStr");
			}
		}

		/// <summary>
		/// Takes the same path as the Save button: it sends a save for the current save target, or
		/// shows a warning when there is none or it is read-only.
		/// </summary>
		public void SaveCurrentShow()
		{
			SaveShow(null);
		}

		/// <summary>
		/// Args of any other type are ignored. Otherwise both panes refresh their disk space from
		/// the same info.
		/// </summary>
		public void OnDriveSpaceChanged(object o, EventArgs e)
		{
			var args = e as DriveSpaceInfoValueEventArgs;
			if (args == null) return;
			FileBrowser.LeftFileBrowser.DiskBrowser.UpdateDiskSpace(args);
			FileBrowser.RightFileBrowser.DiskBrowser.UpdateDiskSpace(args);
		}

		/// <summary>
		/// The two type checks are independent. Exceptions are traced and not rethrown.
		/// </summary>
		protected override void HandleDisplay(ValueEventArgs e)
		{
			try
			{
				if (e is FileNavigatorAssignerArgs)
				{
					FileBrowser.Update(e as FileNavigatorAssignerArgs);
				}

				if (e is ProjectNavigatorAssignerArgs)
				{
					UpdateProjectNavigator(e as ProjectNavigatorAssignerArgs);
				}
			}
			catch (Exception ex)
			{
				AssignerControlBuilderViewModel.Trace.TraceEvent(TraceEventType.Error, 0, "Exception during HandleDisplay : {0}", ex);
			}
		}

		/// <summary>
		/// Nothing changes while the browser is disabled. The templates mode calls run only once,
		/// when a pending load is consumed.
		/// </summary>
		private void UpdateProjectNavigator(ProjectNavigatorAssignerArgs args)
		{
			if (args.BrowserIsEnabled)
			{
				CurrentShowStr = args.CurrentProjectValid ? args.CurrentProject.UIPath : "No show loaded.";
				UpdateSaveAsNames(args);
				if (_pendingLoadCommand != null && _pendingLoadCommand.ProjCmd == ProjectCommand.LoadProject)
				{
					_pendingLoadCommand = null;
					if (FileBrowser.Templates.LoadUserTemplatesModeActive)
					{
						FileBrowser.Templates.SetLoadSystemTemplatesModeOn(false);
						return;
					}
					if (FileBrowser.Templates.LoadSystemTemplatesModeActive)
					{
						FileBrowser.Templates.SetLoadUserTemplatesModeOn(false);
					}
				}
			}
		}

		/// <summary>
		/// A loaded template gets no save target, so Save on it shows the no-show warning.
		/// </summary>
		private void UpdateSaveAsNames(ProjectNavigatorAssignerArgs args)
		{
			string windowName;
			string defaultName;
			if (args.CurrentProject != null && args.CurrentProjectValid)
			{
				var currentNode = _nodeCreator.MakeFsNodeViewModel(args.CurrentProject);
				LoadSaveButtons.CurrentSaveTargetNode = args.CurrentProjectIsTemplate ? null : currentNode;
				// Strips a trailing counter such as " (2)", so "Gig (2)" becomes "Gig" before a
				// unique .show name is chosen against the left browser's current directory
				// contents.
				string text = Regex.Replace(currentNode.DisplayName, "\\s+\\(\\d+\\)$", "");
				defaultName = DisplayConversion.GetUniqueFileName(FileBrowser.LeftFileBrowser.CurrentDirContents, text, ".show", true);
				windowName = "Save current showfile '" + args.CurrentProject.ItemName + "' as: ";
			}
			else
			{
				LoadSaveButtons.CurrentSaveTargetNode = null;
				defaultName = "";
				windowName = "Save new showfile as: ";
			}
			LoadSaveButtons.SetSaveAsKeyboardWindowNames(windowName, defaultName);
		}

		public ICommand LocateCurShowCommand { get; private set; }

		/// <summary>
		/// The three load commands differ only in the options string sent with the load.
		/// </summary>
		private void LoadShow(object parameter)
		{
			SendLoadCommand(null);
		}

		private void LoadShowWithoutDanteRoutes(object parameter)
		{
			SendLoadCommand("WithoutDanteRoutes");
		}

		private void LoadShowWithOwnershipOverride(object parameter)
		{
			SendLoadCommand("WithOwnershipOverride");
		}

		/// <summary>
		/// The command is kept as pending so the matching project update can reset the templates
		/// mode. Nothing is sent while no node is highlighted.
		/// </summary>
		private void SendLoadCommand(string options = null)
		{
			if (LoadSaveButtons.CurrentLoadTargetNode == null) return;
			_pendingLoadCommand = new ProjectCmdAssignerArgs(ProjectCommand.LoadProject, LoadSaveButtons.CurrentLoadTargetNode.Path, options);
			SendAssignerCommand(_pendingLoadCommand);
		}

		/// <summary>
		/// A read-only target and a missing target each produce a notification warning instead of a
		/// command.
		/// </summary>
		private void SaveShow(object parameter)
		{
			if (LoadSaveButtons.CurrentSaveTargetNode != null)
			{
				if (LoadSaveButtons.CurrentSaveTargetNode.IsReadOnly)
				{
					base.EventAssignerControl.AllDisplayMessage(new WarningMsgEventArgs("Cannot save the current show because it is read-only", MsgAssignerArgs.StatusMessageDuration.Notification));
					return;
				}
				SendAssignerCommand(new ProjectCmdAssignerArgs(ProjectCommand.SaveProject, LoadSaveButtons.CurrentSaveTargetNode.Path));
				return;
			}
			base.EventAssignerControl.AllDisplayMessage(new WarningMsgEventArgs("Cannot save if no current show is loaded", MsgAssignerArgs.StatusMessageDuration.Notification));
		}

		private void SaveShowAs(object parameter)
		{
			if (string.IsNullOrEmpty(LoadSaveButtons.SaveAsStr))
			{
				return;
			}
			try
			{
			    // For name "Gig" the target is Path.Combine(current directory path, "Gig.show").
			    // The entered name is cleared only after the command is handed off; on an
			    // exception it is kept and the error is traced.
			    var path = Path.Combine(FileBrowser.LeftFileBrowser.CurrentDirectoryNode.Path, LoadSaveButtons.SaveAsStr + ".show");
				SendAssignerCommand(new ProjectCmdAssignerArgs(ProjectCommand.SaveProject, path));
				LoadSaveButtons.SaveAsStr = "";
			}
			catch (Exception ex)
			{
				AssignerControlBuilderViewModel.Trace.TraceEvent(TraceEventType.Error, 0, "Exception during Save As : {0}", ex);
			}
		}

		/// <summary>
		/// Sends a RenameFile command with the save target's parent path and its own path. This
		/// happens only when system templates loading mode is off and the target lies outside the
		/// system projects directory.
		/// </summary>
		private void LocateCurrentShow(object parameter)
		{
			if (!FileBrowser.Templates.LoadSystemTemplatesModeActive && LoadSaveButtons.CurrentSaveTargetNode != null && !LoadSaveButtons.CurrentSaveTargetNode.Path.StartsWith(SystemFilePaths.SystemProjectsDir))
			{
				SendAssignerCommand(new FileCmdAssignerArgs(FileCommand.RenameFile, LoadSaveButtons.CurrentSaveTargetNode.ParentPath, LoadSaveButtons.CurrentSaveTargetNode.Path));
			}
		}

		/// <summary>
		/// Saves the notes of the highlighted item, not of the loaded show, to that item's path.
		/// </summary>
		private void SaveNotes(object parameter)
		{
			SendAssignerCommand(new ProjectCmdAssignerArgs(ProjectCommand.SaveProjectNotes, Notes.CurrentHighlightedNode.Path, Notes.HiglightedItemMetadata.Notes));
		}

		/// <summary>
		/// Commands are dropped without a message while the file browser is disabled, including
		/// loads, so _pendingLoadCommand can still be set.
		/// </summary>
		protected override void SendAssignerCommand(ValueEventArgs arg)
		{
			if (FileBrowser.Enabled)
			{
				EventAssignerControl.Send(arg);
			}
		}

		private void OnBrowserHighlightNodesChanged(BrowserPaneType pane, IEnumerable<FileSystemNodeViewModel> nodes)
		{
			// Only the first highlighted node becomes the load target. An empty highlight sets it
			// to null, so SendLoadCommand then sends nothing.
			LoadSaveButtons.CurrentLoadTargetNode = nodes.FirstOrDefault();
			Notes.SetHighlightedItem(LoadSaveButtons.CurrentLoadTargetNode);
		}

		/// <summary>
		/// Checked nodes are forwarded as paths only while user templates management mode is
		/// active.
		/// </summary>
		private void OnBrowserCheckedNodesChanged(BrowserPaneType pane, IEnumerable<FileSystemNodeViewModel> nodes)
		{
			if (FileBrowser.Templates.ManageUserTemplatesModeActive)
			{
				ShowFileQuickLoadsControls.UpdatedCheckedShowfiles(nodes.Select(node => node.Path));
			}
		}

		/// <summary>
		/// Mirrors the user templates management mode onto the quick-load assign mode. Senders that
		/// are not a TemplatesViewModel are ignored.
		/// </summary>
		private void OnManageTemplatesModeActiveChanged(object sender, EventArgs eventArgs)
		{
			var v = sender as TemplatesViewModel;
			if (v != null)
			{
				ShowFileQuickLoadsControls.IsAssignModeActive = v.ManageUserTemplatesModeActive;
			}
		}

		/// <summary>
		/// Re-reads the current model and, only when it changed, points the system templates path
		/// at a subdirectory of the system projects directory named by the model's ToString.
		/// </summary>
		private void OnCurrentModelChanged(object sender, EventArgs eventArgs)
		{
			Model model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
			if (model != _currentModel)
			{
				_currentModel = model;
				string path = Path.Combine(SystemFilePaths.SystemProjectsDir, _currentModel.ToString());
				FileBrowser.Templates.UpdateSystemTemplatesDirPath(path);
			}
		}
	}
}
