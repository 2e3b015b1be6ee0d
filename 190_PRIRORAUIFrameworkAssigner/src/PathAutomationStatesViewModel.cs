using System;
using System.Collections.Generic;
using PRIRORA.DisplayUtils.DynamicAutomation;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A path's dynamic automation switches (protect, safe, in write, automation enabled, protect with blocked writes,
    /// replay), and the one automation state they show together: 132's overview strips show that state in their
    /// indicator, and 033's automation state setter presses Protect and Replay.
    /// </summary>
    public class PathAutomationStatesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private UiAutomationState automationState;

        public PathAutomationStatesViewModel()
        {
            AddChildren(
                Protect = new LedSwitchAssignerControlViewModel(),
                Safe = new LedSwitchAssignerControlViewModel(),
                InWrite = new LedSwitchAssignerControlViewModel(),
                Enabled = new LedSwitchAssignerControlViewModel(),
                ProtectBlockedWrites = new LedSwitchAssignerControlViewModel(),
                Replay = new LedSwitchAssignerControlViewModel());

            foreach (var control in new[] { Protect, Safe, InWrite, Enabled, ProtectBlockedWrites })
            {
                control.BoolLedStateChanged += (sender, e) => UpdateAutomationState();
            }
        }

        public LedSwitchAssignerControlViewModel Protect { get; }
        public LedSwitchAssignerControlViewModel Safe { get; }
        public LedSwitchAssignerControlViewModel InWrite { get; }
        public LedSwitchAssignerControlViewModel Enabled { get; }
        public LedSwitchAssignerControlViewModel ProtectBlockedWrites { get; }
        public LedSwitchAssignerControlViewModel Replay { get; }

        /// <summary>
        /// Off while automation is not enabled; else Protect (or ProtectWithBlockedWrites), Safe, InWrite, in that
        /// order, and ReadyToWrite when none of them is lit.
        /// </summary>
        public UiAutomationState AutomationState
        {
            get => automationState;
            private set
            {
                if (value == automationState)
                {
                    return;
                }

                automationState = value;
                OnPropertyChanged(nameof(AutomationState));
                AutomationStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AutomationStateChanged;

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The names of the strips' automation controls (026's surface strips, 132's overview fader panel).
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Protect, "AutomationProtect" },
                { Safe, "AutomationSafe" },
                { InWrite, "AutomationInWrite" },
                { Enabled, "AutomationEnabled" },
                { ProtectBlockedWrites, "AutomationProtectBlockedWrites" },
                { Replay, "AutomationReplay" },
            });
        }

        private void UpdateAutomationState()
        {
            if (!Enabled.BoolLedState)
            {
                AutomationState = UiAutomationState.Off;
            }
            else if (Protect.BoolLedState)
            {
                AutomationState = ProtectBlockedWrites.BoolLedState ? UiAutomationState.ProtectWithBlockedWrites : UiAutomationState.Protect;
            }
            else if (Safe.BoolLedState)
            {
                AutomationState = UiAutomationState.Safe;
            }
            else if (InWrite.BoolLedState)
            {
                AutomationState = UiAutomationState.InWrite;
            }
            else
            {
                AutomationState = UiAutomationState.ReadyToWrite;
            }
        }
    }
}
