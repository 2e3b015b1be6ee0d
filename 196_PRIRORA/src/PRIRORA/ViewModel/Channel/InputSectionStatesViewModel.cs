/*
 * Groups the display and control view models for a channel's input-section state into one
 * container, creating each as a child in the constructor and exposing it through a read-only
 * property. LoadInScope then binds fifteen of them to names in the given assigner scope, some
 * under names other than their property names, and ends with LoadAllScopedChildren. The three
 * InputStateViewModel children are left out of that map because they have their own LoadInScope.
 * LoadInScope relies on the constructor having already created every control it lists.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.Parameters;
using static PRIRORA.UIFramework.Assigner.Extensions;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Channel
{
    public class InputSectionStatesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Four children live in readonly fields behind expression-bodied getters and the rest in
        /// private-set auto-properties; both kinds are assigned only in the constructor, which is
        /// the one place a readonly field may be set.
        /// </summary>
        readonly LedAssignerControlViewModel showDawPanel;
        readonly RealAsIntAssignerControlViewModel wirelessRfStatus;
        readonly RealAsIntAssignerControlViewModel wirelessBatteryStatus;
        readonly LedSwitchAssignerControlViewModel inputViewSelected;

        public InputSectionStatesViewModel()
        {
            // Each assignment expression stores the new control and also yields it as an
            // AddChildren argument, so the property and the child list hold the same instance.
            AddChildren(
                IsTalkBackChannel = new LedAssignerControlViewModel(),
                showDawPanel = new LedAssignerControlViewModel(),
                InputPanelButton = new LedSwitchAssignerControlViewModel(),
                ChannelType = new LabelDisplayViewModel(),
                ChannelNo = new LabelDisplayViewModel(),
                InputGain = new LabelDisplayViewModel(),
                ChannelName = new LabelDisplayViewModel(),
                ChannelColor = new ColourAssignerControlViewModel(),
                SwitchInputSource = new GenericEnumValueNameAssignerControlViewModel(),
                PhantomPowerState = new InputStateViewModel("PhantomLed"),
                InputSource = new InputStateViewModel(new[] { "InputSourceTBAIn", "InputSourceTBBIn" }),
                PolarityState = new InputStateViewModel("PhaseLed"),
                DawSel = new LedSwitchAssignerControlViewModel(),
                RecArm = new LedSwitchAssignerControlViewModel(),
                AutoMode = new EnumAssignerControlViewModel<DawAutoMode>(),
                inputViewSelected = new LedSwitchAssignerControlViewModel(),
                wirelessRfStatus = new RealAsIntAssignerControlViewModel(),
                wirelessBatteryStatus = new RealAsIntAssignerControlViewModel()
                );
        }

        public LedAssignerControlViewModel IsTalkBackChannel { get; private set; }
        public LedAssignerControlViewModel ShowDawPanel => showDawPanel;
        public LabelDisplayViewModel ChannelType { get; private set; }
        public LabelDisplayViewModel ChannelNo { get; private set; }
        public LabelDisplayViewModel InputGain { get; private set; }
        public LabelDisplayViewModel ChannelName { get; private set; }
        public ColourAssignerControlViewModel ChannelColor { get; private set; }
        public GenericEnumValueNameAssignerControlViewModel SwitchInputSource { get; private set; }
        public InputStateViewModel PhantomPowerState { get; private set; }
        public InputStateViewModel InputSource { get; private set; }
        public InputStateViewModel PolarityState { get; private set; }
        public LedSwitchAssignerControlViewModel InputPanelButton { get; private set; }
        public RealAsIntAssignerControlViewModel WirelessRfStatus => wirelessRfStatus;
        public RealAsIntAssignerControlViewModel WirelessBatteryStatus => wirelessBatteryStatus;
        public LedSwitchAssignerControlViewModel InputViewSelected => inputViewSelected;
        public LedSwitchAssignerControlViewModel DawSel { get; private set; }
        public LedSwitchAssignerControlViewModel RecArm { get; private set; }
        public EnumAssignerControlViewModel<DawAutoMode> AutoMode { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The collection initializer adds entries with Add, so listing one control twice would
            // throw ArgumentException before anything is bound. Dotted names such as
            // "Input.Selected" and "LowerContextDisplay.Input.ViewSelected" are passed exactly as
            // written, and SwitchInputSource is bound as "SourceABSelect".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                { ShowDawPanel, "ShowDawPanel" },
                { IsTalkBackChannel, "IsTalkBackChannel" },
                { SwitchInputSource, "SourceABSelect" },
                { InputPanelButton, "Input.Selected" },
                { ChannelType, "ChannelType" },
                { ChannelNo, "ChannelNo" },
                { InputGain, "InputGain" },
                { ChannelName, "ChannelName" },
                { ChannelColor, "ChannelColor" },
                { DawSel, "DawSel" },
                { RecArm, "RecArm" },
                { AutoMode, "AutoMode" },
                { InputViewSelected, "LowerContextDisplay.Input.ViewSelected" },
                { WirelessRfStatus, "RfStatus" },
                { WirelessBatteryStatus, "BatteryStatus" }
                });
            // Runs after the explicit map and is the only step here that can reach
            // PhantomPowerState, InputSource and PolarityState, which are absent from the
            // dictionary.
            LoadAllScopedChildren(assignerScope);
        }
    }
}
