/*
 * Runs a patch-file load/save screen made of two child view models: a dual-pane file browser and a
 * panel of load/save buttons. The three button commands read the browser and button state and send
 * a PatchRoutingValueEventArgs through the assigner control. Updates coming back arrive in
 * HandleDisplay, which refreshes the browser and, for patch-routing arguments, records the current
 * patch and the save target. A separate listener on the current show file path keeps a short show
 * name, which GetDefaultPatchName uses to build the default save-as name. Edit mode in the browser
 * blocks the buttons, and directory changes in the left pane keep the save-as validation rule up
 * to date.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.PatchRoutingArgs;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UtilsLib;
using FileNavigatorAssignerArgs = PRIRORA.NetworkTypes.FileNavigatorAssignerArgs;

namespace PRIRORA.Routing.ViewModels
{
    public class PatchRoutingViewModel : FileBrowserAssignerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Last patch path reported by HandleDisplay; it is compared against the save target's
        /// DisplayPath.
        /// </summary>
        private string _currentPatch;
        /// <summary>
        /// Show file name without its directory and without ".show", or "No Show"; it stays null
        /// until the first path update, so an early default name becomes just " Input Patch".
        /// </summary>
        private string _currentShowFileDisplay;
        private readonly FsNodeViewModelCreator _fsCreator;
        private ICommand _loadCommand;
        private ICommand _saveAsCommand;
        private ICommand _saveCommand;
        private readonly DualPaneFileBrowserViewModel _fileBrowser;
        private readonly SaveFileValidationRule _validationRule;
        private readonly LoadSaveButtonsViewModel _loadSaveButtons;
        
        public PatchRoutingViewModel()
        {
            _validationRule = new SaveFileValidationRule();
            // Must run before the button view model is built below, because that constructor
            // receives the command properties and would otherwise get nulls.
            CreateCommands();
            _fsCreator = new FsNodeViewModelCreator();
            var children = new ViewModel[2];
            int idx = 0;
            // The left pane is registered under PatchRoutingMain and the right pane under
            // PatchRoutingEdit, both passed as enum names; the other pane handlers below use only
            // the left pane.
            var dualPaneFileBrowser =
                new DualPaneFileBrowserViewModel(
                    this, _fsCreator, SystemFilePaths.ProjectFileNameIllegalChars, null, true,
                    BrowserPaneType.PatchRoutingMain.ToString(), true, BrowserPaneType.PatchRoutingEdit.ToString());
            _fileBrowser = dualPaneFileBrowser;
            children[idx] = _fileBrowser;

            idx = 1;
            var loadSaveButtons = new RoutingLoadSaveButtonsViewModel(LoadCommand, SaveCommand, SaveAsCommand);
            _loadSaveButtons = loadSaveButtons;
            children[idx] = _loadSaveButtons;
            AddChildren(children);
            // Matches the ".csv" extension that GetDefaultPatchName uses, so the proposed default
            // name passes the same rule.
            ValidationRule.SaveFileSuffix = ".csv";
            LoadSaveButtons.SaveAsValidationRules = new System.Collections.Generic.List<System.Windows.Controls.ValidationRule> {ValidationRule};
            FileSystemFuncs.DiskMgr.DriveSpaceChanged += DriveSpaceChanged;
            FileBrowser.EditModeEnabledChangeHandler += OnEditModeEnabledChanged;
            FileBrowser.LeftFileBrowser.BrowserHighlightNodesChanged += OnHighlightNodesChanged;
            FileBrowser.LeftFileBrowser.CurrentDirContentsChanged += OnCurrentDirContentsChanged;
            ((RoutingLoadSaveButtonsViewModel) LoadSaveButtons).GetDefaultName = GetDefaultPatchName;
            ListenForCurrentShowFilePath();
        }

        /// <summary>
        /// Commands are disallowed for the whole time edit mode is on, and allowed again when it
        /// turns off.
        /// </summary>
        private void OnEditModeEnabledChanged(bool enabled)
        {
            LoadSaveButtons.SetAnyCommandsAllowed(!enabled);
        }

        public ICommand LoadCommand { get { return _loadCommand; } private set { _loadCommand = value; } }
        public ICommand SaveAsCommand { get { return _saveAsCommand; } private set { _saveAsCommand = value; } }
        public ICommand SaveCommand { get { return _saveCommand; } private set { _saveCommand = value; } }
        public DualPaneFileBrowserViewModel FileBrowser { get { return _fileBrowser; } }
        public SaveFileValidationRule ValidationRule { get { return _validationRule; } }
        public LoadSaveButtonsViewModel LoadSaveButtons { get { return _loadSaveButtons; } }

        /// <summary>
        /// Set from HandleDisplay; change notification is raised on every set, even when the value
        /// does not change.
        /// </summary>
        public string CurrentPatch
        {
            get { return _currentPatch; }
            set { _currentPatch = value; this.OnPropertyChanged("CurrentPatch"); }
        }
        
        private void CreateCommands()
        {
            LoadCommand = new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = ExecuteLoad};
            SaveAsCommand = new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = ExecuteSaveAs};
            SaveCommand = new AttachedCommandBehavior.SimpleCommand {ExecuteDelegate = ExecuteSave};
        }
        
        /// <summary>
        /// Hooks an on-change listener to the "CurrentShowfilePath" function on the Dispatcher, so
        /// each new path arrives through DisplayChanged.
        /// </summary>
        private void ListenForCurrentShowFilePath()
        {
            var currentShowFilePathListener = new AutoEventAssignerControl(
                "PatchRoutingCurrentShowfilePathListener", 
                AssignerRegularity.OnChange, 0, 0);
            currentShowFilePathListener.DisplayChanged += OnCurrentShowFilePathChanged;
            AssignerLib.Assigner.TheAssigner.AssignById(currentShowFilePathListener,
                new FunctionId("CurrentShowfilePath", AssignerRegularity.Regular, 0, 0), AssignerFunctionLocation.Dispatcher);
        }

        /// <summary>
        /// Arguments that are not TextValueEventArgs are ignored and leave the previous display
        /// name in place.
        /// </summary>
        private void OnCurrentShowFilePathChanged(object sender, EventArgs e)
        {
            TextValueEventArgs navigatorArgs = e as TextValueEventArgs;
            if (navigatorArgs != null)
            {
                UpdateCurrentShowFileDisplay(navigatorArgs.TxtValue);
            }
        }

        /// <summary>
        /// Example: for "C:\Shows\Main.show" the last backslash is at index 8, so idx is 9 and
        /// "Main.show" becomes "Main". With no backslash idx is 0 and the whole string is used. A
        /// path ending in a backslash leaves nothing after idx and gives "No Show".
        /// </summary>
        private void UpdateCurrentShowFileDisplay(string showFile)
        {
        	int idx = showFile.LastIndexOf("\\", System.StringComparison.Ordinal) + 1;
            if (showFile.Length > idx)
            {
                _currentShowFileDisplay = showFile.Substring(idx).Replace(".show", string.Empty);
            }
            else
            {
                _currentShowFileDisplay = "No Show";
            }
        }

        /// <summary>
        /// Asks for a name unique among the left pane's current contents, based on the show name,
        /// for example "Main Input Patch" with ".csv".
        /// </summary>
        private string GetDefaultPatchName()
        {
            return new StringBuilder(DisplayConversion.GetUniqueFileName(
                this.FileBrowser.LeftFileBrowser.CurrentDirContents, 
                _currentShowFileDisplay + " Input Patch", 
                ".csv", true)).ToString();
        }

        protected override void SendAssignerCommand(ValueEventArgs arg)
        {
            EventAssignerControl.Send(arg);
        }
        
        /// <summary>
        /// Builds the assigner control for this view model, then ties it by name to the
        /// patch-routing file browser function with Caption regularity.
        /// </summary>
        public void LoadInScope(AssignerScope scope)
        {
            scope.BuildAssignerControl(this, "PatchRoutingAssignerControl");
            AssignerLib.Assigner.TheAssigner.AssignByName(EventAssignerControl, "PatchRoutingFileBrowserFunction", 
                AssignerRegularity.Caption, 0, 0, AssignerFunctionLocation.Dispatcher);
        }

        /// <summary>
        /// Disk space changes arrive from the disk manager and are applied to both panes inside
        /// UpdateUI.
        /// </summary>
        public void DriveSpaceChanged(object sender, DriveSpaceInfoValueEventArgs e)
        {
            this.UpdateUI(delegate { 
                FileBrowser.LeftFileBrowser.DiskBrowser.UpdateDiskSpace(e); 
                FileBrowser.RightFileBrowser.DiskBrowser.UpdateDiskSpace(e); 
            }, false);
        }
        
        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Base handling always runs first; arguments that are not navigator arguments stop
            // after it.
            base.HandleDisplay(valueEventArgs);
            var navStatus = valueEventArgs as FileNavigatorAssignerArgs;
            if (navStatus == null)
            {
                return;
            }
            FileBrowser.Update(navStatus);
            var patchRoutingNavigatorArgs = valueEventArgs as PatchRoutingFileNavigatorAssignerArgs;
            if (patchRoutingNavigatorArgs != null)
            {
                CurrentPatch = patchRoutingNavigatorArgs.CurrentPatch;
                // The save target is replaced only when the reported patch differs from the
                // current target's DisplayPath, so repeated updates for the same patch keep the
                // existing node. A null dir item leaves the previous target in place.
                if (patchRoutingNavigatorArgs.CurrentPatchDirItem != null)
                {
                    if(LoadSaveButtons.CurrentSaveTargetNode == null || !LoadSaveButtons.CurrentSaveTargetNode.DisplayPath.Equals(CurrentPatch))
                    {
                        var currentPatchFsNodeViewModel = _fsCreator.MakeFsNodeViewModel(patchRoutingNavigatorArgs.CurrentPatchDirItem);
                        LoadSaveButtons.CurrentSaveTargetNode = currentPatchFsNodeViewModel;
                    }
                }
            }
        }
        
        private void SendOpenFile()
        {
            // Sends only the highlighted node's name, not its full path; nothing is sent while
            // no node is highlighted.
            if (FileBrowser.LeftFileBrowser.CurrentHighlightedNode == null) return;
            SendAssignerCommand(new PatchRoutingValueEventArgs(PatchRoutingCommand.OpenFile, FileBrowser.LeftFileBrowser.CurrentHighlightedNode.Name, null));
        }
    
        /// <summary>
        /// Sends the typed save-as text, which is checked through SaveAsValidationRules (set in the
        /// constructor) against the left pane's directory.
        /// </summary>
        private void SendSaveAs()
        {
            SendAssignerCommand(new PatchRoutingValueEventArgs(PatchRoutingCommand.SaveAs, LoadSaveButtons.SaveAsStr, null));
        }
    
        private void SendSave()
        {
           // Needs a current save target, set from display updates when the server reports a
           // current patch; nothing is sent without one.
           if (LoadSaveButtons.CurrentSaveTargetNode == null) return;
           SendAssignerCommand(new PatchRoutingValueEventArgs(PatchRoutingCommand.Save, LoadSaveButtons.CurrentSaveTargetNode.Path, null));
        }

        /// <summary>
        /// The first highlighted node becomes the load target, or null when nothing is highlighted;
        /// the pane type is not used.
        /// </summary>
        private void OnHighlightNodesChanged(BrowserPaneType type, System.Collections.Generic.IEnumerable<FileSystemNodeViewModel> nodes)
        {
            LoadSaveButtons.CurrentLoadTargetNode = nodes.FirstOrDefault();
        }

        /// <summary>
        /// The rule receives the unfiltered contents, not the filtered list the pane shows, along
        /// with the directory node it checks against.
        /// </summary>
        private void OnCurrentDirContentsChanged(object sender, EventArgs e)
        {
            ValidationRule.ParentDirContents = FileBrowser.LeftFileBrowser.CurrentUnfilteredDirContents;
            ValidationRule.ParentDirectory = FileBrowser.LeftFileBrowser.CurrentDirectoryNode;
        }

        /// <summary>
        /// The command parameter is ignored by all three execute handlers.
        /// </summary>
        private void ExecuteLoad(object obj)
        {
            SendOpenFile();
        }
    
        private void ExecuteSaveAs(object obj)
        {
            SendSaveAs();
        }
    
        private void ExecuteSave(object obj)
        {
            SendSave();
        }
    }
}
