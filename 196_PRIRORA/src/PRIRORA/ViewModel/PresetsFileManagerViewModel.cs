/*
 * Drives a dual-pane preset file browser together with a notes-and-metadata panel. The constructor
 * builds both children, wires the notes save command, and links highlight changes in the left pane
 * to the notes panel. FileNavigatorAssignerArgs display events update the browser, and drive-space
 * events update both panes. Outgoing assigner commands are sent only while the browser is enabled.
 * Saving notes sends a Save preset command with the highlighted node's path and its notes.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ViewModel
{
    public class PresetsFileManagerViewModel : FileBrowserAssignerViewModel
    {
        public PresetsFileManagerViewModel()
        {
            // The notes panel's save command runs OnSaveNotesCommand, which sends the command
            // through SavePresetNotes.
            var notesAndMetadataViewCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnSaveNotesCommand
            };

            AddChildren(FileBrowser =
                            new DualPaneFileBrowserViewModel(this, new PresetFsNodeViewModelCreator(),
                                SystemFilePaths.PresetFileNameIllegalChars, null, true, "PresetMain", true, "PresetEdit"),
                                Notes = new FileNotesAndMetadataViewModel(notesAndMetadataViewCommand));

            // Only the left pane's highlight feeds the notes panel; highlights in the right pane
            // do not change it.
            FileBrowser.LeftFileBrowser.BrowserHighlightNodesChanged += OnLeftBrowserHighlightNodesChanged;
        }

        public FileNotesAndMetadataViewModel Notes { get; private set; }
        public DualPaneFileBrowserViewModel FileBrowser { get; private set; }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Display values of any other type are ignored.
            if (e is FileNavigatorAssignerArgs)
                FileBrowser.Update(e as FileNavigatorAssignerArgs);
        }

        public void OnDriveSpaceChanged(object o, System.EventArgs e)
        {
            var driveSpaceEvent = e as DriveSpaceInfoValueEventArgs;
            if (driveSpaceEvent != null)
            {
                // One drive-space event updates the disk info of both panes.
                FileBrowser.LeftFileBrowser.DiskBrowser.UpdateDiskSpace(driveSpaceEvent);
                FileBrowser.RightFileBrowser.DiskBrowser.UpdateDiskSpace(driveSpaceEvent);
            }
        }

        protected override void SendAssignerCommand(ValueEventArgs arg)
        {
            // While the browser is disabled, commands are dropped without notice.
            if (FileBrowser.Enabled)
                EventAssignerControl.Send(arg);
        }

        private void SavePresetNotes(object parameter)
        {
            // Path and notes come from the notes panel's current highlighted node and metadata, so
            // saving follows the last left-pane highlight.
            SendAssignerCommand(new PresetCmdAssignerArgs(PresetCommand.Save, Notes.CurrentHighlightedNode.Path, Notes.HiglightedItemMetadata.Notes));
        }

        private void OnLeftBrowserHighlightNodesChanged(BrowserPaneType paneType, IEnumerable<FileSystemNodeViewModel> nodes)
        {
            // Only the first highlighted node is shown; an empty set passes the default value.
            Notes.SetHighlightedItem(nodes.FirstOrDefault());
        }

        private void OnSaveNotesCommand(object parameter)
        {
            SavePresetNotes(parameter);
        }
    }
}
