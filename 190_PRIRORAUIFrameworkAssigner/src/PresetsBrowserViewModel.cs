/*
 * Presents a single-pane preset file browser with load, store, save-as and select actions and
 * turns each of them into a preset command for the assigner. The injected arg builder supplies the
 * preset type arguments and the file extension for these commands, and the injected filter decides
 * which nodes the browser shows. Browser events keep the load and store targets, the notes panel
 * and the save-as validation rule in step with the highlighted node and the current directory.
 * Commands are only sent while the browser is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.FileBrowser;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.UIFramework.Assigner
{
    public class PresetsBrowserViewModel : FileBrowserAssignerViewModel
    {
        private readonly IPresetTypeArgBuilder _presetTypeArgBuilder;
        /// <summary>
        /// Raises a change notification only when a different string is set.
        /// </summary>
        string _currentPresetTypeStr;
        /// <summary>
        /// Starts empty, so the title reads " PRESETS" until UpdateUiProperties sets a name.
        /// </summary>
        private string _containerIdentificationStr = "";
        private readonly LoadSaveButtonsViewModel _loadSaveButtonsVM;
        private readonly FileNotesAndMetadataViewModel _notesMetadataHighlightSubsVM;
        private readonly SaveFileValidationRule _saveAsValidationRule = new SaveFileValidationRule();
        private readonly SinglePaneFileBrowserViewModel _fileBrowser;

        public PresetsBrowserViewModel(IPresetTypeArgBuilder argBuilder, IFileSystemTreeNodeFilter filter)
        {
            _presetTypeArgBuilder = argBuilder;
            _fileBrowser = new SinglePaneFileBrowserViewModel(this, filter, new PresetFsNodeViewModelCreator(), SystemFilePaths.PresetFileNameIllegalChars);
            // Highlight changes update the load and store targets, and directory changes feed the
            // save-as name check.
            Browser.FileBrowser.BrowserHighlightNodesChanged += this.FileBrowser_BrowserHighlightNodesChanged;
            Browser.FileBrowser.CurrentDirContentsChanged += this.FileBrowser_CurrentDirContentsChanged;
            // Save-as names reject the same extra characters as renaming in the browser.
            this.SaveAsValidationRule.ExtraInvalidChars = Browser.FileBrowser.RenameValidation.ExtraInvalidChars;
            var loadPresetCommand = new SimpleCommand { ExecuteDelegate = LoadPreset };
            var storePresetCommand = new SimpleCommand { ExecuteDelegate = StorePreset };
            var saveAsPresetCommand = new SimpleCommand { ExecuteDelegate = SaveAsPreset };
            var selectPresetCommand = new SimpleCommand { ExecuteDelegate = SelectPreset };
            // Load, store and save-as are wired to the buttons here; select is handed to the notes
            // view model below.
            this._loadSaveButtonsVM = new LoadSaveButtonsViewModel(loadPresetCommand, storePresetCommand, saveAsPresetCommand, null, null)
            {
                SaveAsValidationRules = new List<System.Windows.Controls.ValidationRule>{this.SaveAsValidationRule}
            };
            this._notesMetadataHighlightSubsVM = new FileNotesAndMetadataViewModel(selectPresetCommand);
        }
        public string CurrentPresetTypeString
        {
            get => _currentPresetTypeStr;
            set
            {
                if (value == _currentPresetTypeStr) return;
                _currentPresetTypeStr = value;
                OnPropertyChanged("CurrentPresetTypeString");
            }
        }
        public LoadSaveButtonsViewModel LoadSaveButtons => _loadSaveButtonsVM;
        public FileNotesAndMetadataViewModel Notes => _notesMetadataHighlightSubsVM;
        public SinglePaneFileBrowserViewModel Browser => _fileBrowser;
        public SaveFileValidationRule SaveAsValidationRule => _saveAsValidationRule;
        /// <summary>
        /// For example, a title string "Reverb" gives "REVERB PRESETS".
        /// </summary>
        public string CurrentTitleStr { get => _containerIdentificationStr.ToUpper() + " PRESETS"; }

        public FileMetadata CurrentFileMetadata => Notes.HiglightedItemMetadata.OriginalMetadata;

        /// <summary>
        /// Call after the builder's settings change so that the save-as check expects the extension
        /// of the current preset type; it also sets the save-as keyboard window name from the
        /// title.
        /// </summary>
        public void UpdateUiProperties(string titleString)
        {
            _containerIdentificationStr = titleString;
            OnPropertyChanged("CurrentTitleStr");
            this.LoadSaveButtons.SetSaveAsKeyboardWindowNames("Save new preset for " + titleString, string.Empty);
            this.SaveAsValidationRule.SaveFileSuffix = PresetExtensionHelper.GetFileExtFromPresetData(this._presetTypeArgBuilder.GetCurrentPresetTypeArgs());
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            try
            {
                // Only file navigator values update the browser; exceptions are logged so a bad
                // update does not spread to the caller.
                if (e is FileNavigatorAssignerArgs fileNavigArgs)
                {
                    this.Browser.Update(fileNavigArgs);
                }
            }
            catch (Exception ex)
            {
                AssignerControlBuilderViewModel.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Exception during HandleDisplay : {ex}");
            }
        }

        protected override void SendAssignerCommand(ValueEventArgs arg)
        {
            // A disabled browser drops every command without notice, including load, store,
            // save-as and select.
            if (Browser.Enabled) EventAssignerControl.Send(arg);
        }

        private void LoadPreset(object p)
        {
            // Nothing happens without a highlighted node.
            if (this.LoadSaveButtons.CurrentLoadTargetNode == null) return;
            PresetCmdAssignerArgs openPresetCmd = new PresetCmdAssignerArgs(PresetCommand.Load, this.LoadSaveButtons.CurrentLoadTargetNode.Path, _presetTypeArgBuilder.GetCurrentPresetTypeArgs(), "");
            this.SendAssignerCommand(openPresetCmd);
        }
        
        private void StorePreset(object p)
        {
           if (this.LoadSaveButtons.CurrentSaveTargetNode == null) return;
           // Store writes to the highlighted node's path and passes along that node's existing
           // notes.
           this.SendAssignerCommand(new PresetCmdAssignerArgs(PresetCommand.Store, this.LoadSaveButtons.CurrentSaveTargetNode.Path, _presetTypeArgBuilder.GetCurrentPresetTypeArgs(), this.LoadSaveButtons.CurrentSaveTargetNode.Metadata.Notes));
        }

        private void SaveAsPreset(object p)
        {
           // Empty or null names are ignored.
           if(string.IsNullOrEmpty(this.LoadSaveButtons.SaveAsStr)) return;
            try
            {
                // The name is joined to the current directory, then the builder's extension is
                // appended; for example, "Warm" in folder X becomes X\Warm followed by the
                // extension of the current preset type.
                string correctedUpTo = System.IO.Path.Combine(Browser.FileBrowser.CurrentDirectoryNode.Path, this.LoadSaveButtons.SaveAsStr);

                var selectedPreset = _presetTypeArgBuilder.GetCurrentPresetTypeArgs();
                correctedUpTo += PresetExtensionHelper.GetFileExtFromPresetData(selectedPreset);

                SendAssignerCommand(new PresetCmdAssignerArgs(PresetCommand.Save, correctedUpTo, selectedPreset, ""));

                // Cleared only after the command is sent, so the typed name stays if an exception
                // occurs.
                this.LoadSaveButtons.SaveAsStr = "";
            }
            catch (Exception ex)
            {
                AssignerControlBuilderViewModel.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Exception during Save As : {ex}");
            }

        }
        
        private void SelectPreset(object p)
        {
            // Select carries no preset type arguments, only the highlighted path and its notes.
            SendAssignerCommand(new PresetCmdAssignerArgs(PresetCommand.Select, this.Notes.CurrentHighlightedNode.Path, this.Notes.HiglightedItemMetadata.Notes));
        }

        void FileBrowser_BrowserHighlightNodesChanged(BrowserPaneType caller, IEnumerable<FileSystemNodeViewModel> arg)
        {
            // The first highlighted node, or null if none, becomes both the load and store target
            // and is then shown in the notes panel.
            LoadSaveButtons.CurrentSaveTargetNode = LoadSaveButtons.CurrentLoadTargetNode = arg.FirstOrDefault();
            this.Notes.SetHighlightedItem(LoadSaveButtons.CurrentSaveTargetNode);
        }

        void FileBrowser_CurrentDirContentsChanged(object sender, EventArgs e)
        {
            // Unfiltered contents are used so that the save-as check also sees files the filter
            // hides.
            this.SaveAsValidationRule.ParentDirContents = this.Browser.FileBrowser.CurrentUnfilteredDirContents;
            this.SaveAsValidationRule.ParentDirectory = this.Browser.FileBrowser.CurrentDirectoryNode;
        }
    }

}
