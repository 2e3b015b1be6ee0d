/*
 * Keeps the latest cue list pushed in through the assigner display path and tells listeners when
 * it changes. HandleDisplay keeps only cue-list arguments and hands them to the private
 * CueListParams setter, which raises PropertyChanged and then CueListChanged; CueList reads
 * through to the stored arguments.
 */
using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.CueAutomation
{
    public class CueListDisplayViewModel : AssignerControlViewModel, IReportsCueList
    {
        private CueListValueEventArgs cueListParams;

        public CueListValueEventArgs CueListParams
        {
            get { return cueListParams; }
            private set
            {
                // Equal arguments stop here, so a repeated cue list fires neither PropertyChanged
                // nor CueListChanged.
                if (Equals(value, cueListParams))
                {
                    return;
                }

                cueListParams = value;
                OnPropertyChanged("CueListParams");

                RaiseCueListChanged();
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is CueListValueEventArgs)
            {
                CueListParams = e as CueListValueEventArgs;
            }
        }

        public List<CueValueEventArgs> CueList
        {
            get { return CueListParams.CueList; }
        }

        private void RaiseCueListChanged()
        {
            var handler = CueListChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler CueListChanged;
    }
}
