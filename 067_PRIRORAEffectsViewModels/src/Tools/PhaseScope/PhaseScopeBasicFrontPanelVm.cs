/*
 * Composes the phase scope's basic front panel out of sixteen child view models. Among them are
 * the signal meter, its attack, release, reference, meter type and peak hold settings, the Leq and
 * correlation meters, and the reset switches. The constructor creates and registers every child
 * once and gives the reference marker a decibel scale law. LoadInScope then binds all sixteen
 * children to named controls in one dictionary call.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.Tools.PhaseScope
{
    public class PhaseScopeBasicFrontPanelVm : ContainerViewModel, ILoadsInAssignerScope
    {
        public PhaseScopeBasicFrontPanelVm()
        {
            // Each assignment inside the argument list both sets a property and passes the same
            // instance to AddChildren, so the exposed properties are the registered children. All
            // sixteen are set only here.
            AddChildren(ReferenceMarker = new RealAssignerControlViewModel(), PhaseScopeMeter =
                new PhaseScopeMeterViewModel(), AttackVm = new RealAssignerControlViewModel(),
                ReleaseVm = new RealAssignerControlViewModel(), ReferenceVm = new RealAssignerControlViewModel(),
                MeterTypeVm = new InputViewModel(), PeakHoldTimeVm = new InputViewModel(),
                ReferenceLabel = new LabelDisplayViewModel(), PeakHoldInput = new EnumValueAssignerControlViewModel(),
                MeterTypeInput = new EnumValueAssignerControlViewModel(),
                LeqIntegrationInput = new EnumValueAssignerControlViewModel(), LeqMeter = new MeterViewModel(),
                CorrelationMeter = new MeterViewModel(), PeakHoldReset = new LedSwitchAssignerControlViewModel(),
                Reference = new ValueDisplayStringViewModel(), LeqReset = new LedSwitchAssignerControlViewModel());
            // The reference marker is the only child given a preferred scale law in this
            // constructor.
            ReferenceMarker.SetPreferredLaw(new MeterScaleLaw(MeterDisplayType.AmplitudeRatiodB, 0.0, 10.0));
        }

        public RealAssignerControlViewModel ReferenceMarker { get; private set; }

        public PhaseScopeMeterViewModel PhaseScopeMeter { get; private set; }

        public RealAssignerControlViewModel AttackVm { get; private set; }

        public RealAssignerControlViewModel ReleaseVm { get; private set; }

        public RealAssignerControlViewModel ReferenceVm { get; private set; }

        public InputViewModel MeterTypeVm { get; private set; }

        public InputViewModel PeakHoldTimeVm { get; private set; }

        public LabelDisplayViewModel ReferenceLabel { get; private set; }

        public EnumValueAssignerControlViewModel PeakHoldInput { get; private set; }

        public EnumValueAssignerControlViewModel MeterTypeInput { get; private set; }

        public EnumValueAssignerControlViewModel LeqIntegrationInput { get; private set; }

        public MeterViewModel LeqMeter { get; private set; }

        public MeterViewModel CorrelationMeter { get; private set; }

        public LedSwitchAssignerControlViewModel PeakHoldReset { get; private set; }

        public ValueDisplayStringViewModel Reference { get; private set; }

        public LedSwitchAssignerControlViewModel LeqReset { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Several control names differ from the property names: PeakHoldInput binds to
            // "PeakHoldTimeInput", PhaseScopeMeter binds to "SignalMeter", and its settings use
            // the "SignalMeter" prefix. The view models are the dictionary keys, so registering
            // the same child twice would throw while the dictionary is being built.
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
            {
                {ReferenceMarker, "ReferenceMarker"},
                {ReferenceLabel, "ReferenceLabel"},
                {PeakHoldInput, "PeakHoldTimeInput"},
                {MeterTypeInput, "MeterTypeInput"},
                {LeqMeter, "LeqMeter"},
                {LeqIntegrationInput, "LeqIntegrationInput"},
                {CorrelationMeter, "CorrelationMeter"},
                {PeakHoldReset, "PeakHoldReset"},
                {PhaseScopeMeter, "SignalMeter"},
                {AttackVm, "SignalMeterAttack"},
                {ReleaseVm, "SignalMeterRelease"},
                {ReferenceVm, "SignalMeterReference"},
                {MeterTypeVm, "SignalMeterType"},
                {PeakHoldTimeVm, "SignalMeterPeakHoldTime"},
                {Reference, "Reference"},
                {LeqReset, "LeqReset"}
            });
        }
    }
}
