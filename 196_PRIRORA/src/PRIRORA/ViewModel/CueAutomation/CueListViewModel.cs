/*
 * Mirrors the control's cue list and selection into bindable state for a list view. Change events
 * subscribed in the constructor hand UpdateCueList or UpdateSelectedCue to the inherited UpdateUI.
 * UpdateCueList patches NonSkippedCueList in place instead of swapping the collection.
 * UpdateSelectedCue then derives SelectedCueIndex and SelectedCueUniqueId by searching that
 * collection. Selection requests go back out through RequestSelectCue.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    using System;
    using System.Collections.ObjectModel;

    using PRIRORA.UIFramework;

    public class CueListViewModel : ViewModel
    {
        private readonly ICueList cueList;
        private readonly IMainCueControl cueListContainer;
        private int selectedCueIndex = 0;
        private int selectedCueUniqueId = 0;
        /// <summary>
        /// Starts empty rather than null, so the searches below work before the first list arrives.
        /// </summary>
        private ObservableCollection<CueViewModel> nonSkippedCueList = new ObservableCollection<CueViewModel>();

        public CueListViewModel(ICueList cueList, IMainCueControl cueControl)
        {
            this.cueList = cueList;
            this.cueList.NonSkippedCuesListChanged += this.CueList_NonSkippedCuesListChanged;

            this.cueListContainer = cueControl;
            this.cueListContainer.SelectedCueChanged += this.CueControl_SelectedCueChanged;
        }

        public ObservableCollection<CueViewModel> NonSkippedCueList
        {
            get
            {
                return this.nonSkippedCueList;
            }

            set
            {
                this.nonSkippedCueList = value;
                this.OnPropertyChanged("NonSkippedCueList");
            }
        }

        public int SelectedCueIndex
        {
            get
            {
                return this.selectedCueIndex;
            }
            set
            {
                if (this.selectedCueIndex != value)
                {
                    this.selectedCueIndex = value;
                    this.OnPropertyChanged("SelectedCueIndex");
                }
            }
        }

        public int SelectedCueUniqueId
        {
            get
            {
                return this.selectedCueUniqueId;
            }

            set
            {
                if (this.selectedCueUniqueId != value)
                {
                    this.selectedCueUniqueId = value;
                    this.OnPropertyChanged("SelectedCueUniqueId");
                }
            }
        }

        /// <summary>
        /// Passes through to the control's SelectedCue; bindings learn of changes only from the
        /// notification raised at the end of UpdateSelectedCue.
        /// </summary>
        public CueViewModel SelectedCue
        {
            get
            {
                return this.cueListContainer.SelectedCue;
            }
        }

        private void CueControl_SelectedCueChanged(object sender, EventArgs e)
        {
            this.UpdateUI(this.UpdateSelectedCue, false);
        }

        private void CueList_NonSkippedCuesListChanged(object sender, EventArgs e)
        {
            this.UpdateUI(this.UpdateCueList, false);
        }

        /// <summary>
        /// Linear search that returns the first position whose UniqueId matches, or -1 when none
        /// does.
        /// </summary>
        private int IndexOfCueInList(int uniqueId)
        {
            var index = -1;

            for (var i = 0; i < this.NonSkippedCueList.Count; i++)
            {
                if (this.NonSkippedCueList[i].UniqueId == uniqueId)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public void RequestSelectCue(int uniqueId)
        {
            this.cueList.RequestSelectCueUniqueId = uniqueId;
        }

        /// <summary>
        /// Clamps into 0..Count-1: with 5 rows, 7 gives 4 and -2 gives 0. With an empty list the
        /// result is -1.
        /// </summary>
        public int SanitiseCueListIndex(int index)
        {
            return Math.Min(this.NonSkippedCueList.Count - 1, Math.Max(0, index));
        }

        private void UpdateSelectedCue()
        {
            // When there is no selected cue, or it is not in the collection, the index and id keep
            // their previous values.
            if (this.NonSkippedCueList != null && this.SelectedCue != null)
            {
                for (var i = 0; i < this.NonSkippedCueList.Count; i++)
                {
                    var showCue = this.NonSkippedCueList[i];
                    if (showCue.UniqueId == this.SelectedCue.UniqueId)
                    {
                        this.SelectedCueIndex = i;
                        this.SelectedCueUniqueId = showCue.UniqueId;
                        break;
                    }
                }
            }

            // Raised every time, even when nothing matched, so bindings re-read the control's
            // current value.
            this.OnPropertyChanged(nameof(this.SelectedCue));
        }

        private void UpdateCueList()
        {
            // NonSkippedCueList is ObservableCollection<CueViewModel>. The items can't be replaced rapidly else DataGrid misses updates.
            // Update any cues in-place and insert/remove items only where they differ from the model's NonSkippedCuesList
            var newCueList = this.cueList.NonSkippedCuesList;
            for (var i = 0; i < newCueList.Count; ++i)
            {
	            var newCue = newCueList[i];
                var index = this.IndexOfCueInList(newCue.UniqueId);
                // The same cue is in the same place: its notes-visibility flag is copied from the
                // old row onto the new one so the flag survives the swap.
                if (index == i)
                {
                    newCue.AreSceneNotesVisible = this.NonSkippedCueList[index].AreSceneNotesVisible;
                    this.NonSkippedCueList[index] = newCue;
				}
                else
                {
                    // Otherwise the row is moved or added. For example, with old [A,B,C] and new
                    // [B,C], B is taken from 1 and inserted at 0, giving [B,A,C]; then C is taken
                    // from 2 and inserted at 1, giving [B,C,A].
                    if (index != -1)
                    {
                        this.NonSkippedCueList.RemoveAt(index);
                    }

                    this.NonSkippedCueList.Insert(i, newCue);
                }
            }

            // Leftover rows sit at the end; in the example above, A at index 2 is removed, leaving
            // [B,C].
            while (this.NonSkippedCueList.Count > newCueList.Count)
            {
                this.NonSkippedCueList.RemoveAt(newCueList.Count);
            }
        }
    }
}
