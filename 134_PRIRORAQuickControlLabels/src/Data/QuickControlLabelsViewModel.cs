/*
 * Container view model for 16 quick control labels plus an LED switch that controls whether path
 * names are shown. Changes to the switch are pushed to every label, and the labels are refreshed
 * when it turns on. Initial assignment creates a strip encoder label group assigner only when
 * channel views are not separate, and then assigns the switch by name. LoadInScope builds the
 * switch under that same control name.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using System.Linq;
using System.Collections.ObjectModel;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;

namespace PRIRORA.QuickControlLabels.Data {
    public class QuickControlLabelsViewModel : ContainerViewModel, IMakesInitialAssignments, ILoadsInAssignerScope
    {
        private readonly ObservableCollection<QuickControlLabelViewModel> _labels;
        private readonly LedSwitchAssignerControlViewModel _quickControlPathNameOption;

        public QuickControlLabelsViewModel()
        {
            // Count is fixed at 16, so labels are created with indexes 1 to 16.
            AddChildren(_labels = new ObservableCollection<QuickControlLabelViewModel>(
                Enumerable.Range(1, Count)
                          .Select(index => new QuickControlLabelViewModel(index))));
            AddChildren(_quickControlPathNameOption = new LedSwitchAssignerControlViewModel());  
            // Subscribes after the field is assigned, because the property returns that field.
            QuickControlPathNameOption.BoolLedStateChanged += OnPathNameOptionChanged;
        }

      

        public ObservableCollection<QuickControlLabelViewModel> Labels
        {
            get { return _labels; }
        }

        public int Count
        {
            get { return 16; }
        }

        public LedSwitchAssignerControlViewModel QuickControlPathNameOption
        {
            get { return _quickControlPathNameOption; }
        }

        void IMakesInitialAssignments.MakeInitialAssignments()
        {
            if (!Options.Options.HasSeparateChannelViews)
            {
                // The control id follows the "<prefix>.QuickControlLabelControls" form built by
                // the group builder, and the blank id matches its blank function group.
                new StripEncoderLabelGroupAssigner(new ControlGroupId("Here.QuickControlLabelControls"), "QuickControlLabelFunctions", new FunctionGroupId("BlankQuickControlLabelFunctions"));
            }
            
            // The control name must equal the one registered in LoadInScope.
            AssignerLib.Assigner.TheAssigner.AssignByName("QuickControlViewTypeControl.ShowPathName", functionKey: "QuickControlOptions.ShowPathName");
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {QuickControlPathNameOption, "QuickControlViewTypeControl.ShowPathName"}
            });
        }

        private void OnPathNameOptionChanged(object sender, EventArgs e)
        {
            foreach (var label in Labels)
            {
                // Every label receives the new state, but only switching on triggers a refresh.
                label.SetPathNameOption(QuickControlPathNameOption.BoolLedState);
                if (QuickControlPathNameOption.BoolLedState)
                {
                    label.RefreshLabels();
                }
            }
        }
    }
}
