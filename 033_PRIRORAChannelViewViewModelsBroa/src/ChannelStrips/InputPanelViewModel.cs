using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIConfig;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    /// <summary>
    /// The InputPanelViewModel class represents channel strip settings related to the digital control of preamp state when working with a downstream DAW system.
    /// </summary>
    public class InputPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Upper bound on the characters shown in the PathType label, so that label holds at most
        /// three characters.
        /// </summary>
        public const int MaxPathTypeStringLength = 3;

        /// <summary>
        /// The channel view index taken from the constructor. LoadInScope uses it to map the screen
        /// strip to its surface strip.
        /// </summary>
        private int screenArea;
        private readonly LedAssignerControlViewModel showDawPanel;
        private readonly LedSwitchAssignerControlViewModel inputViewSelected;
        private readonly RealAsIntAssignerControlViewModel wirelessRfStatus;
        private readonly RealAsIntAssignerControlViewModel wirelessBatteryStatus;

        /// <summary>
        /// Class constructor initializes model.
        /// </summary>
        /// <param name="channelView">Parental concept of the InputPanelViewModel</param>
        public InputPanelViewModel(int channelView)
        {
            // The value is kept rather than used here, because it matters only when the global
            // strip switches are scoped in LoadInScope.
            screenArea = channelView;

            // Selected and InputViewSelected are children like the rest but are absent from the
            // "InputPanel." map in LoadInScope. They are named only in the surface strip scope at
            // the end of that method.
            AddChildren(showDawPanel = new LedAssignerControlViewModel(),
                         DawSel = new LedSwitchAssignerControlViewModel(),
                         RecArm = new LedSwitchAssignerControlViewModel(),
                         AutoMode = new EnumAssignerControlViewModel<DawAutoMode>(),
                         Selected = new LedSwitchAssignerControlViewModel(),
                         PathName = new LabelDisplayViewModel(true),
                         PathType = new LabelDisplayViewModel(),
                         PathNumber = new LabelDisplayViewModel(),
                         PathColour = new LedAssignerControlViewModel(),
                         PhantomState = new LedAssignerControlViewModel(),
                         SelectedInputSource = new GenericEnumValueNameAssignerControlViewModel(),
                         PhaseState = new LedAssignerControlViewModel(),
                         ShowInputSource = new LedAssignerControlViewModel(),
                         InputGain = new LabelDisplayViewModel(),
                         RecordReturnActive = new LedAssignerControlViewModel(),
                         inputViewSelected = new LedSwitchAssignerControlViewModel(),
                         wirelessRfStatus = new RealAsIntAssignerControlViewModel(),
                         wirelessBatteryStatus = new RealAsIntAssignerControlViewModel());

            // The limit is set after construction and applies only to PathType. PathName and
            // PathNumber keep their own defaults.
            PathType.MaxLabelLength = MaxPathTypeStringLength; // its not a long string!
        }

        /// <summary>
        /// DAW state and control clutch logic
        /// </summary>
        public LedAssignerControlViewModel ShowDawPanel => showDawPanel;

        /// <summary>
        /// When the clutch is enabled, the group of controls are visible, and DawSel becomes a 
        /// control one or more downstream DAW systems via a tie line.
        /// </summary>
        public LedSwitchAssignerControlViewModel DawSel { get; private set; }

        /// <summary>
        /// When the clutch is enabled, this control allows a user to arm an audio track in the DAW system.
        /// </summary>
        public LedSwitchAssignerControlViewModel RecArm { get; private set; }

        /// <summary>
        /// Controls the Auto mode in DAW integration
        /// </summary>
        public EnumAssignerControlViewModel<DawAutoMode> AutoMode { get; private set; }

        /// <summary>
        /// Display logic to light an LED when the channel is selected for input and AutoMode has been enabled
        /// </summary>
        public LedSwitchAssignerControlViewModel Selected { get; private set; }

        /// <summary>
        /// Channel Input path name and eyeconix display
        /// </summary>
        public LabelDisplayViewModel PathName { get; private set; }

        /// <summary>
        /// The type of preamp - digital or analog - in a channel strip
        /// </summary>
        public LabelDisplayViewModel PathType { get; private set; }

        /// <summary>
        /// Display logic that renders a physical input extracted from the input path name for a channel
        /// </summary>
        public LabelDisplayViewModel PathNumber { get; private set; }

        /// <summary>
        /// Display logic that controls the color of the input path 
        /// </summary>
        public LedAssignerControlViewModel PathColour { get; private set; }

        /// <summary>
        /// Display logic to indicate that an Input/Phantom control is engaged.
        /// </summary>
        public LedAssignerControlViewModel PhantomState { get; private set; }

        /// <summary>
        /// Display logic for the input selector: INPUT A, INPUT B, MIC, Line, etc.
        /// </summary>
        public EnumValueNameAssignerControlViewModel SelectedInputSource { get; private set; }

        /// <summary>
        /// Display logic to indicate that an Input/Phase control is engaged.
        /// </summary>
        public LedAssignerControlViewModel PhaseState { get; private set; }

        /// <summary>
        /// Display logic that renders a lantern engraving the current Input Source name in the
        /// center of the channel strip, if it is different to the active or default Input Source assigned.
        /// </summary>
        public LedAssignerControlViewModel ShowInputSource { get; private set; }

        /// <summary>
        /// Digitized input gain value
        /// </summary>
        public LabelDisplayViewModel InputGain { get; private set; }

        /// <summary>
        /// ReturnRecord LED display logic
        /// </summary>
        public LedAssignerControlViewModel RecordReturnActive { get; private set; }

        /// <summary>
        /// The LED that lights up is the global state of the Input for display on the Console BREAKOUT.
        /// This LED switches the input between Source A and Source B input channels
        /// </summary>
        public LedSwitchAssignerControlViewModel InputViewSelected => inputViewSelected;

        /// <summary>
        /// Channel Input path/source radio status, represented as a four bar display
        /// </summary>
        public RealAsIntAssignerControlViewModel WirelessRfStatus => wirelessRfStatus;

        /// <summary>
        /// Battery level display logic
        /// </summary>
        public RealAsIntAssignerControlViewModel WirelessBatteryStatus => wirelessBatteryStatus;

        /// <summary>
        /// Converts the InputPanelViewModel and its children to a format that the Assigner scope,
        /// specifying channelView screen area on which the control will be displayed. 
        /// </summary>
        /// <param name="assignerScope">the IAssignerScope to load the InputPanelViewModel into.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Unlike InfoViewModel, this extended scope is not disposed. Some names differ from
            // their properties: PhantomState is "PhantomLed", PhaseState is "PhaseLed",
            // SelectedInputSource is "SourceABSelect", WirelessRfStatus is "RfStatus" and
            // WirelessBatteryStatus is "BatteryStatus". The surface links by these names, not by
            // the property names.
            assignerScope.Extend("InputPanel.")
                    .BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                    {
                        {ShowDawPanel, "ShowDawPanel"},
                        {DawSel, "DawSel"},
                        {RecArm, "RecArm"},
                        {AutoMode, "AutoMode" },
                        {PathName, "PathName"},
                        {PathType, "PathType"},
                        {PathNumber, "PathNumber"},
                        {PathColour, "PathColour"},
                        {PhantomState, "PhantomLed"},
                        {SelectedInputSource, "SourceABSelect"},
                        {ShowInputSource, "ShowInputSource"},
                        {PhaseState, "PhaseLed"},
                        {InputGain, "InputGain"},
                        {RecordReturnActive, "RecordReturnActive"},
                        {WirelessRfStatus, "RfStatus"},
                        {WirelessBatteryStatus, "BatteryStatus"}
                    });

            // The global strip switches are built in the surface strip scope.
            var scopedInputSwitch = (AssignerScope)assignerScope.Clone();
            // The clone lets Regular and NamePrefix be changed without altering the caller's
            // scope. Regular is remapped from screen strip to surface strip using screenArea, so
            // these switches follow the physical strip rather than the screen.
            scopedInputSwitch.Regular = UISizes.ScreenStripToSurfaceStrip(scopedInputSwitch.Regular, screenArea);
            // The prefix replaces the scope's existing prefix instead of extending it, so the name
            // does not carry the "InputPanel." path from the caller.
            scopedInputSwitch.NamePrefix = "GlobalStripControls.InputPanel.";
            // Selected is built only here, giving "GlobalStripControls.InputPanel.InputSelected".
            scopedInputSwitch.BuildAssignerControl(Selected, "InputSelected");

            // The same cloned scope is reused with a new prefix. The Regular remapping above still
            // applies to the next control.
            scopedInputSwitch.NamePrefix = "GlobalStripControls.LowerContextDisplay.";
            // This gives "GlobalStripControls.LowerContextDisplay.InputViewSelected", in the same
            // surface strip as InputSelected.
            scopedInputSwitch.BuildAssignerControl(InputViewSelected, "InputViewSelected");
        }
    }
}
