using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    /// <summary>
    /// The cue details' group panel: the edit group of the selected cue (0 for none) and the groups it can be put in,
    /// one for each edit group colour after "none". A group set is sent to the control system, which reports it back
    /// with the cue.
    /// </summary>
    public class GroupViewModel : CueDetailsPanelViewModel
    {
        private readonly IUpdatesCueInformation cueInfoUpdater;

        public GroupViewModel(IReportsCueListSelected cueSelectedReporter, IUpdatesCueInformation cueInfoUpdater) : base(cueSelectedReporter)
        {
            this.cueInfoUpdater = cueInfoUpdater;

            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "GroupSelected", Selected = new LedSwitchAssignerControlViewModel() }
            };

            Groups = Enumerable.Range(1, ColourConstants.EditGroupLedColours.Count - 1).Select(group => new GroupIdViewModel(group)).ToList();
        }

        public LedSwitchAssignerControlViewModel Selected { get; private set; }

        public IList<GroupIdViewModel> Groups { get; private set; }

        /// <summary>The selected cue's group; 0 when no cue is selected or the cue is in no group.</summary>
        public int SelectedCueGroup
        {
            get
            {
                var cue = m_cueSelectedReporter.SelectedCue;
                return cue == null || cue.GroupId == null ? 0 : cue.GroupId.GroupId;
            }
        }

        public void SetGroup(int group)
        {
            cueInfoUpdater.SetGroupValue(group);
        }

        protected override void CueSelected_OnCueChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SelectedCueGroup));
        }

        /// <summary>One group a cue can be put in.</summary>
        public class GroupIdViewModel : UIFramework.ViewModel
        {
            public GroupIdViewModel(int groupId)
            {
                GroupId = groupId;
            }

            public int GroupId { get; private set; }
        }
    }
}
