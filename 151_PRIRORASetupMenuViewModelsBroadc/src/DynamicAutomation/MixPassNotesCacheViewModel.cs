/*
 * Caches notes for each mix pass id from display events and exposes the notes of one selected pass
 * for editing. SetMixPassId picks the pass and refreshes the text. A display event replaces the
 * whole cache, refreshes the text and raises CacheChanged, while prepare empties the cache.
 * SetNotesCommand sends the edited text back through the event assigner control, but only when an
 * id is selected and that id is in the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Helper;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class MixPassNotesCacheViewModel : AssignerControlViewModel
    {
        public MixPassNotesCacheViewModel()
        {
            setNotesCommand = new RelayCommand(SetNotesAction);
        }

        public event EventHandler CacheChanged;

        public ICommand SetNotesCommand => setNotesCommand;

        public string NotesForMixPassId
        {
            get { return notesForMixPassId; }
            set
            {
                if (value != NotesForMixPassId)
                {
                    notesForMixPassId = value;
                    OnPropertyChanged("NotesForMixPassId");
                }
            }
        }

        /// <summary>
        /// The setter raises no change notice of its own. SetMixPassId follows it with SetNotesBox,
        /// which raises ValidMixPassId.
        /// </summary>
        public int? CurrentSetMixPassId
        {
            get { return currentSetMixPassId; }
            private set
            {
                currentSetMixPassId = value;
            }
        }

        public bool ValidMixPassId => CurrentSetMixPassId != null;

        public void SetMixPassId(int? id)
        {
            CurrentSetMixPassId = id;
            SetNotesBox();
        }

        /// <summary>
        /// An id that is not in the cache sends nothing. With ids 1 and 2 cached, a send for id 3
        /// is dropped silently.
        /// </summary>
        private void SendNotes(int? id, string notes)
        {
            if (id != null && notesById.ContainsKey(id.Value))
            {
                EventAssignerControl.Send(new MixPassIdAndStringValueEventArgs(id.Value, notes));
            }
        }

        private void SetNotesAction(object parameter)
        {
            if (ValidMixPassId)
            {
                SendNotes(CurrentSetMixPassId.Value, NotesForMixPassId);
            }
        }

        /// <summary>
        /// Falls back to empty text when no id is set or the id is not cached, so notes from a
        /// previous pass are not left in the box.
        /// </summary>
        private void SetNotesBox()
        {
            if (ValidMixPassId && notesById.ContainsKey(CurrentSetMixPassId.Value))
            {
                NotesForMixPassId = notesById[CurrentSetMixPassId.Value];
            }
            else
            {
                NotesForMixPassId = "";
            }

            OnPropertyChanged("ValidMixPassId");
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            notesById.Clear();
            SetNotesBox();
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is MixPassIdsAndStringsValueEventArgs nameValueEventArgs)
            {
                // The cache is cleared first, so ids missing from the new event drop out of it.
                notesById.Clear();

                foreach (var kv in nameValueEventArgs.MixPassUidsAndStrings)
                {
                    notesById.Add(kv.Key, kv.Value);
                }
                SetNotesBox();
                CacheChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        private readonly Dictionary<int, string>
            notesById = new Dictionary<int, string>();
        private string notesForMixPassId;
        private readonly ICommand
            setNotesCommand;
        private int? currentSetMixPassId;
    }
}
