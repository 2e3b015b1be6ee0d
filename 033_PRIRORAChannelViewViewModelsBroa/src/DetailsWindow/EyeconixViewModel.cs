/*
 * Holds the view model for the Eyeconix panel of a details window, a selectable panel whose single
 * selector LED is registered as "EyeconixSelected". When that LED turns on, the path presets are
 * told the Eyeconix section is available under "Path". Load loads the Eyeconix details child
 * inside a scope prefixed "EyeconixControl.", while the misc bus controls and path events are
 * exposed for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using PRIRORA.ViewModels.DetailsWindow;
using PRIRORA.ViewModel.Presets;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class EyeconixViewModel : SelectablePanelViewModel
    {
        readonly PathPresetsViewModel pathPresets;
        /// <summary>
        /// Stored in SelectableViewControls under "EyeconixSelected" and not added as a child.
        /// </summary>
        readonly LedSwitchAssignerControlViewModel eyeconixSelected;
        readonly EyeconixDetailsViewModel eyeconixSection;
        readonly MiscBusControlsViewModel miscSection;
        readonly PathEventsViewModel pathEventsViewModel;

        public EyeconixViewModel(PathPresetsViewModel presets,PathEventsViewModel pathEvents)
        {
            pathPresets = presets;
            pathEventsViewModel = pathEvents;

            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>()
            {
                {
                    "EyeconixSelected", eyeconixSelected = new LedSwitchAssignerControlViewModel()
                },
            };

            // Both children are assigned inline while the array is built.
            AddChildren(new UIFramework.ViewModel[] { eyeconixSection = new EyeconixDetailsViewModel(), miscSection = new MiscBusControlsViewModel() });

            EyeconixSelected.BoolLedStateChanged += OnEyeconixSelectedChanged;
        }

        public LedSwitchAssignerControlViewModel EyeconixSelected { get { return eyeconixSelected; } }
        public EyeconixDetailsViewModel EyeconixSection { get { return eyeconixSection; } }
        public MiscBusControlsViewModel MiscSection { get { return miscSection; } }
        public PathEventsViewModel PathEvents { get { return pathEventsViewModel; } }

        /// <summary>
        /// Only the on transition updates presets; turning off does nothing.
        /// </summary>
        void OnEyeconixSelectedChanged(object sender, EventArgs args)
        {
            if (EyeconixSelected.BoolLedState)
            {
                pathPresets.SetAvailableSection(PresetUISection.EyeconixSection, "Path");
            }
        }

        public override void Load()
        {
            base.Load();

            // Only EyeconixSection loads within this scope; MiscSection is not loaded here.
            using (AssignerScope scope = new AssignerScope())
            {
                scope.NamePrefix = "EyeconixControl.";
                scope.Regularity = AssignerRegularity.AssignedRegularities;
                // The regular comes from AssignerRegularityHelper.Min over AssignedRegularities
                // rather than a fixed number.
                scope.Regular = AssignerRegularityHelper.Min(AssignerRegularity.AssignedRegularities);

                EyeconixSection.LoadInScope(scope);
            }
        }
    }
}
