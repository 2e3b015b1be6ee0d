/*
 * Turns each cue-navigator update into a fresh list of CueViewModel rows, then picks the current,
 * next and selected cues from that list. Display does all the work and Prepare does nothing.
 * Display filters and wraps the incoming cues, publishes the new list, disposes the previous rows,
 * then sets statuses and assigns CurrentCue, CurrentHasChanges, NextCue and SelectedCue in that
 * order. Each setter raises its own change event, so listeners of NonSkippedCuesListChanged run
 * before the old rows are disposed and before the current, next and selected cues point into the
 * new list.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;

    public class CueListDetailsAssignerControl : AssignerControl, IMainCueControl, ICueList
    {
        private CueViewModel currentCue;
        private CueViewModel nextCue;
        private CueViewModel selectedCue = null;
        private bool currentHasChanges = false;
        /// <summary>
        /// Holds the rows built by the latest Display call; the next call disposes them right after
        /// publishing their replacement.
        /// </summary>
        private List<CueViewModel> nonSkippedCuesList;
        /// <summary>
        /// Written from outside through RequestSelectCueUniqueId; Display takes its selection from
        /// the incoming SelectedCueId instead of this value.
        /// </summary>
        private int selectCueUniqueId;

        public CueListDetailsAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index)
        {
        }

        // IMainCueControl
        public CueViewModel CurrentCue
        {
            get
            {
                return this.currentCue;
            }

            private set
            {
                this.currentCue = value;
                this.OnCurrentCueChanged();
            }
        }

        public event EventHandler CurrentCueChanged;
        protected virtual void OnCurrentCueChanged()
        {
            this.CurrentCueChanged?.Invoke(this, EventArgs.Empty);
        }

        public CueViewModel NextCue
        {
            get
            {
                return this.nextCue;
            }

            private set
            {
                this.nextCue = value;
                this.OnNextCueChanged();
            }
        }

        public event EventHandler NextCueChanged;
        protected virtual void OnNextCueChanged()
        {
            this.NextCueChanged?.Invoke(this, EventArgs.Empty);
        }

        public CueViewModel SelectedCue
        {
            get
            {
                return this.selectedCue;
            }

            private set
            {
                this.selectedCue = value;
                this.OnSelectedCueChanged();
            }
        }

        public event EventHandler SelectedCueChanged;
        protected virtual void OnSelectedCueChanged()
        {
            this.SelectedCueChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CurrentHasChanges
        {
            get
            {
                return this.currentHasChanges;
            }

            private set
            {
                this.currentHasChanges = value;
                this.OnCurrentHasChangesChanged();
            }
        }

        public event EventHandler CurrentHasChangesChanged;
        protected virtual void OnCurrentHasChangesChanged()
        {
            this.CurrentHasChangesChanged?.Invoke(this, EventArgs.Empty);
        }

        // ICueList
        public List<CueViewModel> NonSkippedCuesList
        {
            get
            {
                return this.nonSkippedCuesList;
            }

            private set
            {
                this.nonSkippedCuesList = value;
                this.OnNonSkippedCuesListChanged();
            }
        }

        public event EventHandler NonSkippedCuesListChanged;
        protected virtual void OnNonSkippedCuesListChanged()
        {
            this.NonSkippedCuesListChanged?.Invoke(this, EventArgs.Empty);
        }

        public int RequestSelectCueUniqueId
        {
            get
            {
                return this.selectCueUniqueId;
            }

            set
            {
                this.selectCueUniqueId = value;
                this.OnRequestSelectCueUniqueIdChanged();
            }
        }

        public event EventHandler RequestSelectCueUniqueIdChanged;
        protected virtual void OnRequestSelectCueUniqueIdChanged()
        {
            this.RequestSelectCueUniqueIdChanged?.Invoke(this, EventArgs.Empty);
        }

        public override void Display(ValueEventArgs e)
        {
            // Any other argument type is ignored, leaving every property unchanged and raising no
            // events.
            if (!(e is CueNavigatorValueEventArgs cueData))
            {
                return;
            }

            var currentCueId = cueData.CurrentCueId;
            var requestSelectCueId = cueData.SelectedCueId;
            var nextCueId = cueData.NextCueId;

            // CueViewModel objects are IDisposable and contain many event handlers so must be disposed of when completed with.
            var oldCuesList = this.nonSkippedCuesList;

            // A cue is kept when skip bypass is on, when it is not skipped, or when it is the
            // requested selection or the current cue, so those two can be found below even if
            // skipped. LockMode Locked locks every row, Unlocked locks none, and any other mode
            // uses the cue's own Locked flag. Every row starts with status Other.
            this.NonSkippedCuesList = cueData.CueList.Where(c => cueData.SkipBypass || !c.Skip || c.UniqueId == requestSelectCueId || c.UniqueId == currentCueId).Select(c => new CueViewModel(
                c.CueNumber,
                c.SceneName,
                c.CrossfadeTime,
                c.AutoTransitionTime,
                c.GroupId,
                c.Notes,
                CueViewModel.CueStatus.Other,
                c.UniqueId,
                (cueData.LockMode == CueLockMode.Locked) || (cueData.LockMode != CueLockMode.Unlocked && c.Locked),
                cueData.PreviewActiveCueId,
                cueData.PreviewModeActive)).ToList();

            // The first call has no previous list; disposing each old row removes its frame-rate
            // handler (see CueViewModel.Dispose).
            if (oldCuesList != null)
            {
                foreach (var item in oldCuesList)
                {
                    item.Dispose();
                }
            }

            // FirstOrDefault gives null when the current id is not in the list, which clears
            // CurrentCue.
            var newCurrentCue = this.NonSkippedCuesList.FirstOrDefault(c => c.UniqueId == currentCueId);
            if (newCurrentCue != null)
            {
                // In preview mode the live cue shows Now only if it is also the preview-active
                // cue; otherwise it shows Preview.
                if (cueData.PreviewModeActive)
                {
                    newCurrentCue.Status = newCurrentCue.IsPreviewActiveCue ? CueViewModel.CueStatus.Now : CueViewModel.CueStatus.Preview;
                    newCurrentCue.IsPreviewActiveCueAlsoPreviewed = newCurrentCue.Status == CueViewModel.CueStatus.Now;
                }
                else
                {
                    newCurrentCue.Status = CueViewModel.CueStatus.Now;
                }
            }

            this.CurrentCue = newCurrentCue;
            this.CurrentHasChanges = cueData.CurrentHasChanges;

            // An update may carry no next cue, in which case NextCue is cleared.
            if (nextCueId != null)
            {
                var newNextCue = this.NonSkippedCuesList.FirstOrDefault(c => c.UniqueId == nextCueId);
                // If the next id names the current cue and that row already shows Now, its status
                // is left alone. In preview mode the preview-active cue shows Now, and a row
                // already marked Preview (the current cue when the next id also names it) keeps
                // Preview; any other becomes Next.
                if (newNextCue != null && newNextCue.Status != CueViewModel.CueStatus.Now)
                {
                    if (cueData.PreviewModeActive)
                    {
                        if (newNextCue.IsPreviewActiveCue)
                        {
                            newNextCue.Status = CueViewModel.CueStatus.Now;
                        }
                        else if (newNextCue.Status != CueViewModel.CueStatus.Preview)
                        {
                            newNextCue.Status = CueViewModel.CueStatus.Next;
                        }
                    }
                    else
                    {
                        newNextCue.Status = CueViewModel.CueStatus.Next;
                    }
                }

                this.NextCue = newNextCue;
            }
            else
            {
                this.NextCue = null;
            }

            // The current row is reused as it is, so its Now or Preview status is kept instead of
            // being overwritten with Selected.
            if (requestSelectCueId == currentCueId)
            {
                this.SelectedCue = this.CurrentCue;
            }
            else
            {
                var newSelectedCue = this.NonSkippedCuesList.FirstOrDefault(c => c.UniqueId == requestSelectCueId);
                if (newSelectedCue != null)
                {
                    // This runs after the next cue is marked, so a cue that is both next and
                    // selected ends up Selected, or Now in preview mode when it is the
                    // preview-active cue. An absent id leaves SelectedCue null.
                    newSelectedCue.Status = cueData.PreviewModeActive && newSelectedCue.IsPreviewActiveCue ? CueViewModel.CueStatus.Now : CueViewModel.CueStatus.Selected;
                }

                this.SelectedCue = newSelectedCue;
            }
        }

        /// <summary>
        /// Display needs no preparation step.
        /// </summary>
        public override void Prepare(PrepareEventArgs e) { }
    }
}
