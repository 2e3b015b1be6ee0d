/*
 * Groups the controls of one mic-amp channel: mute, mic, limiter, audition and lock switches,
 * ownership state and labels, gain-compensation controls, and wireless RF and battery readouts.
 * The constructor creates every control once and passes it to AddChildren. LoadInScope then
 * registers most of them with an assigner scope by name. The plain switches go in at the top
 * level, and the rest go through scopes extended with "Ownership.", "GainComp." and "Wireless.".
 * ClearSignalClips turns off whichever of the two gain-compensation clip flags is currently lit.
 */
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class NetIOMicAmpControlsViewModel : ContainerViewModel, ILoadsInAssignerScope,
        IHasCompensationSignalClipFlags
    {
        /// <summary>
        /// Backing fields for properties with private setters; each is assigned once, inside the
        /// constructor's AddChildren call.
        /// </summary>
        private LedSwitchAssignerControlViewModel _mute;
        private LedSwitchAssignerControlViewModel _mic;
        private LedSwitchAssignerControlViewModel _limiter;
        private LedAssignerControlViewModel _limiterActive;
        private LedSwitchAssignerControlViewModel _audition;
        private LedSwitchAssignerControlViewModel _lock;
        private LabelDisplayViewModel _ownershipname;
        private LedSwitchAssignerControlViewModel _localOwnershipAction;
        private EnumAssignerControlViewModel<OwnershipState> _localOwnershipState;
        private OwnershipActionLabelViewModel _localOwnershipActionLabel;
        private LedSwitchAssignerControlViewModel _gainCompRecalibrate;
        private LedSwitchAssignerControlViewModel _uncompensatedSignalClipFlag;
        private LedSwitchAssignerControlViewModel _compensatedSignalClipFlag;
        private LedSwitchAssignerControlViewModel _gainCompOffsetIncrement;
        private LedSwitchAssignerControlViewModel _gainCompOffsetDecrement;
        private ValueDisplayStringViewModel _gainCompensationPointLabel;
        private LabelDisplayViewModel _gainCompensatingTrim;
        private RealAssignerControlViewModel _gainCompensationPoint;
        private LedAssignerControlViewModel _gainCompensatingTrimLedStatus;
        /// <summary>
        /// These two are readonly and exposed only through the getter-only properties
        /// WirelessBatteryStatus and WirelessRfStatus.
        /// </summary>
        private readonly RealAsIntAssignerControlViewModel _batteryStatus;
        private readonly RealAsIntAssignerControlViewModel _rfStatus;

        public NetIOMicAmpControlsViewModel()
        {
            // Arguments are evaluated left to right, so LocalOwnershipState is already assigned
            // when OwnershipActionLabelViewModel receives it; moving the label before the state
            // would pass null. Each assignment both stores the control and hands that same
            // instance to AddChildren.
            AddChildren(
                Mute = new LedSwitchAssignerControlViewModel(),
                Mic = new LedSwitchAssignerControlViewModel(),
                Limiter = new LedSwitchAssignerControlViewModel(),
                LimiterActive = new LedAssignerControlViewModel(),
                Audition = new LedSwitchAssignerControlViewModel(),
                Lock = new LedSwitchAssignerControlViewModel(),
                OwnershipName = new LabelDisplayViewModel(),
                LocalOwnershipAction = new LedSwitchAssignerControlViewModel(),
                LocalOwnershipState = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipActionLabel =
                    new OwnershipActionLabelViewModel(LocalOwnershipState),
                GainCompRecalibrate = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                GainCompOffsetIncrement = new LedSwitchAssignerControlViewModel(),
                GainCompOffsetDecrement = new LedSwitchAssignerControlViewModel(),
                GainCompensationPointLabel = new ValueDisplayStringViewModel(),
                GainCompensatingTrim = new LabelDisplayViewModel(),
                GainCompensationPoint = new RealAssignerControlViewModel(),
                GainCompensatingTrimLedStatus =
                    new LedAssignerControlViewModel(),
                _batteryStatus = new RealAsIntAssignerControlViewModel(),
                _rfStatus = new RealAsIntAssignerControlViewModel()
                );
        }

        /// <summary>
        /// Like the other control properties here, the private setter is used only by the
        /// constructor, so the instance never changes after construction.
        /// </summary>
        public LedSwitchAssignerControlViewModel Mute
        {
            get
            {
                return _mute;
            }
            private set
            {
                _mute = value;
            }
        }

        public LedSwitchAssignerControlViewModel Mic
        {
            get
            {
                return _mic;
            }
            private set
            {
                _mic = value;
            }
        }

        public LedSwitchAssignerControlViewModel Limiter
        {
            get
            {
                return _limiter;
            }
            private set
            {
                _limiter = value;
            }
        }

        /// <summary>
        /// An LED-only control, unlike the Limiter switch; it is registered as "LimiterActive" at
        /// the top level.
        /// </summary>
        public LedAssignerControlViewModel LimiterActive
        {
            get
            {
                return _limiterActive;
            }
            private set
            {
                _limiterActive = value;
            }
        }

        public LedSwitchAssignerControlViewModel Audition
        {
            get
            {
                return _audition;
            }
            private set
            {
                _audition = value;
            }
        }

        public LedSwitchAssignerControlViewModel Lock
        {
            get
            {
                return _lock;
            }
            private set
            {
                _lock = value;
            }
        }

        /// <summary>
        /// Label display that is registered under the ownership scope as "Name".
        /// </summary>
        public LabelDisplayViewModel OwnershipName
        {
            get
            {
                return _ownershipname;
            }
            private set
            {
                _ownershipname = value;
            }
        }

        public LedSwitchAssignerControlViewModel LocalOwnershipAction
        {
            get
            {
                return _localOwnershipAction;
            }
            private set
            {
                _localOwnershipAction = value;
            }
        }

        /// <summary>
        /// This instance is shared with LocalOwnershipActionLabel, which was built from it, and it
        /// is registered as "LocalState" in the ownership scope.
        /// </summary>
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnershipState
        {
            get
            {
                return _localOwnershipState;
            }
            private set
            {
                _localOwnershipState = value;
            }
        }

        /// <summary>
        /// This label is not among the controls passed to BuildAssignerControls in LoadInScope; it
        /// is built from LocalOwnershipState.
        /// </summary>
        public OwnershipActionLabelViewModel LocalOwnershipActionLabel
        {
            get
            {
                return _localOwnershipActionLabel;
            }
            private set
            {
                _localOwnershipActionLabel = value;
            }
        }

        public LedSwitchAssignerControlViewModel GainCompRecalibrate
        {
            get
            {
                return _gainCompRecalibrate;
            }
            private set
            {
                _gainCompRecalibrate = value;
            }
        }

        /// <summary>
        /// Read by ClearSignalClips through BoolLedState, and registered as "UncompensatedClip"
        /// under the GainComp scope.
        /// </summary>
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag
        {
            get
            {
                return _uncompensatedSignalClipFlag;
            }
            private set
            {
                _uncompensatedSignalClipFlag = value;
            }
        }

        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag
        {
            get
            {
                return _compensatedSignalClipFlag;
            }
            private set
            {
                _compensatedSignalClipFlag = value;
            }
        }

        public LedSwitchAssignerControlViewModel GainCompOffsetIncrement
        {
            get
            {
                return _gainCompOffsetIncrement;
            }
            private set
            {
                _gainCompOffsetIncrement = value;
            }
        }

        public LedSwitchAssignerControlViewModel GainCompOffsetDecrement
        {
            get
            {
                return _gainCompOffsetDecrement;
            }
            private set
            {
                _gainCompOffsetDecrement = value;
            }
        }

        /// <summary>
        /// Registered in LoadInScope as "CompensationPoint", while the real-valued
        /// GainCompensationPoint is registered as "GainCompensationPoint"; the similar names refer
        /// to different controls.
        /// </summary>
        public ValueDisplayStringViewModel GainCompensationPointLabel
        {
            get
            {
                return _gainCompensationPointLabel;
            }
            private set
            {
                _gainCompensationPointLabel = value;
            }
        }

        public LabelDisplayViewModel GainCompensatingTrim
        {
            get
            {
                return _gainCompensatingTrim;
            }
            private set
            {
                _gainCompensatingTrim = value;
            }
        }

        public RealAssignerControlViewModel GainCompensationPoint
        {
            get
            {
                return _gainCompensationPoint;
            }
            private set
            {
                _gainCompensationPoint = value;
            }
        }

        /// <summary>
        /// LED-only status control, registered as "TrimLedStatus" in the GainComp scope.
        /// </summary>
        public LedAssignerControlViewModel GainCompensatingTrimLedStatus
        {
            get
            {
                return _gainCompensatingTrimLedStatus;
            }
            private set
            {
                _gainCompensatingTrimLedStatus = value;
            }
        }

        /// <summary>
        /// Getter-only access to the readonly _rfStatus created in the constructor, which is
        /// registered as "RfStatus" under the Wireless scope.
        /// </summary>
        public RealAsIntAssignerControlViewModel WirelessRfStatus
        {
            get
            {
                return _rfStatus;
            }
        }

        public RealAsIntAssignerControlViewModel WirelessBatteryStatus
        {
            get
            {
                return _batteryStatus;
            }
        }

        /// <summary>
        /// Each dictionary is keyed by control, so a control can appear only once per call; a
        /// repeated control would make the initializer throw ArgumentException. The values are the
        /// names the scope uses for each control.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The top-level switches and LEDs are built directly on the given scope, before any
            // extended scope is created.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {Mute, "Mute"},
                {Mic, "Mic"},
                {Limiter, "Limiter"},
                {LimiterActive, "LimiterActive"},
                {Audition, "Audition"},
                {Lock, "Lock"}
            });

            // Each extended scope lives only inside its using block, so it is disposed before the
            // next group is extended from the original scope. For example, "Name" here is built
            // through the scope returned by Extend("Ownership.").
            using (var ownershipScope = assignerScope.Extend("Ownership."))
            {
                ownershipScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {OwnershipName, "Name"},
                    {LocalOwnershipAction, "LocalAction"},
                    {LocalOwnershipState, "LocalState"}
                });
            }

            using (var gainCompScope = assignerScope.Extend("GainComp."))
            {
                // Nine gain-compensation controls are built in one call; of their names, only
                // "GainCompensationPoint" repeats the GainComp wording.
                gainCompScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {GainCompRecalibrate, "Recalibrate"},
                    {UncompensatedSignalClipFlag, "UncompensatedClip"},
                    {CompensatedSignalClipFlag, "CompensatedClip"},
                    {GainCompOffsetIncrement, "OffsetIncrement"},
                    {GainCompOffsetDecrement, "OffsetDecrement"},
                    {GainCompensationPointLabel, "CompensationPoint"},
                    {GainCompensatingTrim, "CompensatingTrim"},
                    {GainCompensationPoint, "GainCompensationPoint"},
                    {GainCompensatingTrimLedStatus, "TrimLedStatus"},
                });
            }

            // Both wireless readouts are RealAsInt controls, reached through the getter-only
            // properties rather than the fields.
            using (var wirelessScope = assignerScope.Extend("Wireless."))
            {
                wirelessScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {WirelessRfStatus, "RfStatus"},
                    {WirelessBatteryStatus, "BatteryStatus"},
                });
            }
        }

        /// <summary>
        /// Sends off only for a flag whose LED is currently on. With the uncompensated flag lit and
        /// the compensated one dark, exactly one SendOff is issued; with both dark, nothing is
        /// sent.
        /// </summary>
        public void ClearSignalClips()
        {
            if (UncompensatedSignalClipFlag.BoolLedState)
                UncompensatedSignalClipFlag.SendOff();

            if (CompensatedSignalClipFlag.BoolLedState)
                CompensatedSignalClipFlag.SendOff();
        }
    }
}
