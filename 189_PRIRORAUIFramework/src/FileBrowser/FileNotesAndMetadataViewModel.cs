/*
 * Holds the notes and metadata form state for the item highlighted in a file browser. Changing the
 * highlighted node or the edit-disabled flag recomputes whether notes can be edited and which
 * metadata to show. When the metadata value actually changes, HighlightedItemChanged is raised so
 * subscribers can refresh their form. The notes command is supplied by the creator and is only
 * exposed.
 */
using System;
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// Encapsulates the file metadata for editing
    /// </summary>
    public class FileNotesAndMetadataViewModel : ViewModel
    {
        public event EventHandler HighlightedItemChanged;

        private bool _notesEditable;
        private bool _editModeDisabled;
        private FileSystemNodeViewModel _curHighlightedNote;
        private FsNodeMetadataViewModel _metadata;
        private readonly ICommand _setNotes;

        public FileNotesAndMetadataViewModel(ICommand setNotes)
        {
            // Runs before _setNotes is assigned; with no highlighted node, notes start
            // non-editable and an empty metadata object is shown.
            ClearForm();
            _setNotes = setNotes;
        }

        public ICommand SetNotesCommand => _setNotes;

        public bool NotesEditable
        {
            get => _notesEditable;
            private set
            {
                if (_notesEditable == value)
                    return;
                _notesEditable = value;
                OnPropertyChanged(nameof(NotesEditable));
            }
        }

        public FileSystemNodeViewModel CurrentHighlightedNode
        {
            get => _curHighlightedNote;
            // There is no equality check, so assigning the same node again still recomputes the
            // form and raises the notification.
            private set
            {
                _curHighlightedNote = value;
                ClearForm();
                OnPropertyChanged(nameof(CurrentHighlightedNode));
            }
        }

        public FsNodeMetadataViewModel HiglightedItemMetadata
        {
            get => _metadata;
            private set
            {
                // An unchanged value returns early, so HighlightedItemChanged is not raised again.
                if (_metadata == value)
                    return;
                _metadata = value;
                OnPropertyChanged(nameof(HiglightedItemMetadata));
                UpdateForm();
            }
        }

        public void SetEditDisabled(bool disabled)
        {
            _editModeDisabled = disabled;
            ClearForm();
        }

        public void SetHighlightedItem(FileSystemNodeViewModel nodeVm)
        {
            CurrentHighlightedNode = nodeVm;
            ClearForm();
        }

        private void ClearForm()
        {
            // Notes can be edited only when editing is not disabled and the highlighted node is a
            // file that is not read-only; folders and no selection give false.
            NotesEditable = !_editModeDisabled && _curHighlightedNote != null && _curHighlightedNote.IsFile && !_curHighlightedNote.IsReadOnly;
            // With nothing highlighted, a new empty metadata object is shown instead of null.
            HiglightedItemMetadata = _curHighlightedNote != null ? _curHighlightedNote.Metadata : new FsNodeMetadataViewModel();
        }

        private void UpdateForm()
        {
            // Trigger event for subscribers to update their form
            HighlightedItemChanged?.Invoke(this,EventArgs.Empty);
        }
    }
}
