/*
 * Holds the controls of a channel's input section, each created as a child in the constructor.
 * They range from labels for title, trim and amp values to LED switches for pad, mute, phantom
 * power, solo and polarity, plus two route lists and a Families enum. LoadInScope binds all
 * twenty-one through the scope returned by assignerScope.Extend("Input.") rather than the scope
 * passed in. Each control is therefore bound under a name in that scope.
 */
using PRIRORA.IONet.Parameters;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.Channel
{
    public sealed class InputSectionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public InputSectionViewModel()
        {
            // Unlike InputSectionStatesViewModel, which shows phantom power and polarity as
            // InputStateViewModel pairs, this class holds them as single LED switches.
            AddChildren(
                Title = new LabelDisplayViewModel(),
                TrimValue = new LabelDisplayViewModel(),
                SoloState = new LedSwitchAssignerControlViewModel(),
                PolarityState = new LedSwitchAssignerControlViewModel(),
                Format = new LabelDisplayViewModel(),
                AmpValue = new LabelDisplayViewModel(),
                MicAmpValue = new LabelDisplayViewModel(),
                LineAmpValue = new LabelDisplayViewModel(),
                PadState = new LedSwitchAssignerControlViewModel(),
                MuteState = new LedSwitchAssignerControlViewModel(),
                HighSensitivityState = new LedSwitchAssignerControlViewModel(),
                PhantomPowerState = new LedSwitchAssignerControlViewModel(),
                HpfState = new LedSwitchAssignerControlViewModel(),
                Mode = new LedAssignerControlViewModel(),
                IsTalkbackChannel = new LedSwitchAssignerControlViewModel(),
                TbInState = new LedSwitchAssignerControlViewModel(),
                BSelected = new LedSwitchAssignerControlViewModel(),
                ARoutes = new RouteNamesAssignerControlViewModel(),
                BRoutes = new RouteNamesAssignerControlViewModel(),
                Family = new EnumAssignerControlViewModel<Families>(),
                MicState = new LedSwitchAssignerControlViewModel()
            );
        }


        public LabelDisplayViewModel Title { get; private set; }
        public LabelDisplayViewModel TrimValue { get; private set; }
        public LedSwitchAssignerControlViewModel SoloState { get; private set; }
        public LedSwitchAssignerControlViewModel PolarityState { get; private set; }
        public LabelDisplayViewModel Format { get; private set; }
        public LabelDisplayViewModel AmpValue { get; private set; }
        public LabelDisplayViewModel MicAmpValue { get; private set; }
        public LabelDisplayViewModel LineAmpValue { get; private set; }
        public LedSwitchAssignerControlViewModel PadState { get; private set; }
        public LedSwitchAssignerControlViewModel MuteState { get; private set; }
        public LedSwitchAssignerControlViewModel HighSensitivityState { get; private set; }
        public LedSwitchAssignerControlViewModel PhantomPowerState { get; private set; }
        public LedSwitchAssignerControlViewModel HpfState { get; private set; }
        /// <summary>
        /// Mode is the only plain LED control here; every other on/off control is an LedSwitch.
        /// </summary>
        public LedAssignerControlViewModel Mode { get; private set; }
        public LedSwitchAssignerControlViewModel IsTalkbackChannel { get; private set; }
        public LedSwitchAssignerControlViewModel TbInState { get; private set; }
        public LedSwitchAssignerControlViewModel BSelected { get; private set; }
        public RouteNamesAssignerControlViewModel ARoutes { get; private set; }
        public RouteNamesAssignerControlViewModel BRoutes { get; private set; }
        public EnumAssignerControlViewModel<Families> Family { get; private set; }
        public LedSwitchAssignerControlViewModel MicState { get; private set; }

        /// <summary>
        /// Where nameof is used, the bound name equals the property name, so renaming such a
        /// property also changes the name it binds to. The other entries use fixed strings: for
        /// example, PhantomPowerState binds as "48V" and IsTalkbackChannel as "TalkbackFlag". No
        /// LoadAllScopedChildren call follows, so only the listed controls are bound by this
        /// method.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) =>
            assignerScope.Extend("Input.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
            { Title, nameof(Title) },
            { AmpValue, nameof(AmpValue) },
            { MicAmpValue, nameof(MicAmpValue) },
            { LineAmpValue, nameof(LineAmpValue) },
            { TrimValue, nameof(TrimValue) },
            { Format, nameof(Format) },
            { PadState, "Pad" },
            { MuteState, "Mute" },
            { HighSensitivityState, "HighSensitivity" },
            { PhantomPowerState, "48V" },
            { SoloState, "Solo" },
            { PolarityState, "Polarity" },
            { HpfState, "HPF" },
            { Mode, "Mode" },
            { TbInState, "TBIn" },
            { IsTalkbackChannel, "TalkbackFlag" },
            { BSelected, nameof(BSelected) },
            { ARoutes, nameof(ARoutes) },
            { BRoutes, nameof(BRoutes) },
            { Family, nameof(Family) },
            { MicState, nameof(MicState) }
        });

    }
}
