/*
 * Drives the delay panel. It has a selection switch that marks the panel as chosen, three switches
 * grouped into one multi-switch, a delay effect and a DSP usage meter. The selection switch goes
 * into SelectableViewControls rather than among the children. When that switch turns on, the
 * shared presets view model is told that the Delay section is available. Load creates its own root
 * scope with a "Delay." prefix and index 0, loads the scoped children and then names the three
 * switches.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using System;
using PRIRORA.UIFramework.Assigner.Effects.Delay;
using PRIRORA.ViewModel.Presets;
using DelayEffectViewModel = PRIRORA.UIFramework.Assigner.Effects.Delay.DelayViewModel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class DelayViewModel : SelectablePanelViewModel
    {
        #region Fields

        /// <summary>
        /// Shared presets view model supplied by the caller; only the selection handler uses it.
        /// </summary>
        private readonly PathPresetsViewModel presets;

        private readonly LedSwitchAssignerControlViewModel delaySelected;
        private readonly LedSwitchAssignerControlViewModel allocateDsp;
        private readonly LedSwitchAssignerControlViewModel delayIn;
        private readonly LedSwitchAssignerControlViewModel delayReset;
        private readonly MultiSwitchViewModel delayInMultiSwitch;
        private readonly ProportionUsageLevelViewModel dspUsage;
        private readonly DelayEffectViewModel delay;

        #endregion

        public DelayViewModel(PathPresetsViewModel presets)
        {
            this.presets = presets;

            // DelaySelected goes into SelectableViewControls under the key "DelaySelected" instead
            // of into AddChildren, and Load does not name it.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "DelaySelected", delaySelected = new LedSwitchAssignerControlViewModel() }
            };
            AddChildren(new UIFramework.ViewModel[]
            {
                allocateDsp = new LedSwitchAssignerControlViewModel(),
                delayIn = new LedSwitchAssignerControlViewModel(),
                delayReset = new LedSwitchAssignerControlViewModel(),
                delayInMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                {
                    DelayIn, DelayReset, AllocateDsp
                }),

                delay = new DelayEffectViewModel(),

                dspUsage = new ProportionUsageLevelViewModel("Delay")
            });

            // The handler runs on every state change of the selection switch, but it acts only on
            // the change to on.
            DelaySelected.BoolLedStateChanged += ClearDeviceAndDeleteImage;
        }

        #region Children

        public LedSwitchAssignerControlViewModel DelaySelected { get { return delaySelected; } }

        #region Children of ServerProcessing

        public LedSwitchAssignerControlViewModel AllocateDsp { get { return allocateDsp; } }
        
        public LedSwitchAssignerControlViewModel DelayIn { get { return delayIn; } }

        public LedSwitchAssignerControlViewModel DelayReset { get { return delayReset; } }

        public MultiSwitchViewModel DelayInMultiSwitch { get { return delayInMultiSwitch; } }
        
        public ProportionUsageLevelViewModel DspUsage { get { return dspUsage; } }

        public DelayEffectViewModel Delay { get { return delay; } }

        #endregion

        #endregion

        public override void Load()
        {
            base.Load();

            // This scope starts at index 0, while the aux and bus lists start their scopes at 1.
            using(var newAssignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.Regular,
                Regular = 1,
                Index = 0,
                NamePrefix = "Delay."
            })
            {
                // Scoped children are loaded before the three switches are named; Delay, DspUsage
                // and DelayInMultiSwitch get no name in this method.
                LoadAllScopedChildren(newAssignerScope);

                Extensions.BuildAssignerControls(newAssignerScope, new Dictionary<IBuildsAssignerControl, string>
                {
                    { AllocateDsp, "AllocateDsp" },

                    { DelayIn, "In" },
                    { DelayReset, "Reset" },
                });
            }
        }
        
        /// <summary>
        /// Acts only when the switch is on; turning it off leaves the presets section unchanged.
        /// </summary>
        private void ClearDeviceAndDeleteImage(object captionSet, EventArgs urlInitialized)
        {
            if (DelaySelected.BoolLedState)
                presets.SetAvailableSection(PresetUISection.Delay, "Delay");
        }
    }
}
