/*
 * Models one band of a dynamic EQ: the IsSelected, Reset and ScListen switches, the band's EQ
 * section, a trigger-mode enum control with its three-switch group, and four dynamics knobs with
 * optional string displays. The constructor builds the EQ child with the same string settings and
 * merges the EQ's knobs with this band's own into one selectable list. It then wires three event
 * chains: lighting any knob's select LED presses IsSelected, IsSelected lighting up raises
 * BecomesSelected, and a change in the main colour of the EQ frequency knob is copied into
 * BandColour. LoadInScope puts "Band" plus the band number in front of every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
    public class DynamicEQBandViewModel :
        ContainerViewModel,
        ILoadsInAssignerScope
    {
        /// <summary>
        /// bandNum is used only to build the scope prefix in LoadInScope; for example bandNum 3
        /// gives the prefix "Band3.". Both string flags are also passed on to the EQ child, so the
        /// band and its EQ always agree on whether string views exist.
        /// </summary>
        public DynamicEQBandViewModel(int bandNum = 1, bool makeStringVms = false, bool stringVmsInputTextIncludesUnits = true)
        {
            this._BandNum = bandNum;

            this._StringVms = makeStringVms;

            // _EQ and _TriggerMultiSwitch are assigned inside the argument list; both must be set
            // before the lines below read EQ.SelectableVms and EQ.Freq.
            this.AddChildren(this._IsSelected,
                             this._Reset,
                             this._ScListen,
                             this._EQ = new DynamicEQBandEQViewModel(this._StringVms, stringVmsInputTextIncludesUnits),
                             this._TriggerMode,
                             this._TriggerMultiSwitch = new MultiSwitchViewModel(new[]
                {
                    this._TriggerBelow,
                    this._TriggerAbove,
                    this._TriggerAuto
                }),
                this._Threshold,
                this._Ratio,
                this._Attack,
                this._Release);

            if (this._StringVms)
            {
                this.AddChildren(this._ThresholdStr,
                                 this._RatioStr,
                                 this._AttackStr,
                                 this._ReleaseStr);

                this.ThresholdStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.RatioStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.AttackStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.ReleaseStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
            }

            // Concat is lazy, so this sequence reads EQ.SelectableVms again on every enumeration.
            // It yields eight knobs in the order Freq, StaticGain, GainRange, Q, Threshold, Ratio,
            // Attack, Release.
            this._SelectableVms = this.EQ.SelectableVms.Concat(new[]
            {
                this.Threshold,
                this.Ratio,
                this.Attack,
                this.Release,
            });

            // Every one of the eight knobs, EQ ones included, reports select-LED changes here, so
            // selecting an EQ knob also selects this band.
            foreach (var dd in this.SelectableVms)
                dd.SelectViewModel.BoolLedStateChanged += this.OnSelectableVmStateChange;

            this.IsSelected.BoolLedStateChanged += this.OnIsSelectedStateChange;

            // Only the EQ frequency knob's colour drives BandColour. No initial copy is made, so
            // BandColour keeps its default value until that event first fires.
            this.EQ.Freq.RealValueViewModel.MainColourChanged += this.OnEQFreqMainColorChange;
        }

        #region PropsIndexStart

        private readonly int _BandNum;

        public int BandNum => this._BandNum;

        #endregion

        #region Selection Properties

        /// <summary>
        /// Backing delegate for BecomesSelected; only OnIsSelectedStateChange invokes it, and it
        /// may be null when nothing is subscribed.
        /// </summary>
        private EventHandler _BecomesSelected;

        public event EventHandler BecomesSelected
        {
            add => this._BecomesSelected += value;
            remove => this._BecomesSelected -= value;
        }

        private readonly LedSwitchAssignerControlViewModel _IsSelected = new LedSwitchAssignerControlViewModel();

        private readonly LedSwitchAssignerControlViewModel _Reset = new LedSwitchAssignerControlViewModel();


        public LedSwitchAssignerControlViewModel IsSelected => this._IsSelected;

        public LedSwitchAssignerControlViewModel Reset => this._Reset;

        #endregion

        #region Assigner Access Properties

        private readonly LedSwitchAssignerControlViewModel _ScListen = new LedSwitchAssignerControlViewModel();

        public LedSwitchAssignerControlViewModel ScListen => this._ScListen;

        #endregion


        #region EQ Properties

        private readonly DynamicEQBandEQViewModel _EQ;

        public DynamicEQBandEQViewModel EQ => this._EQ;

        #endregion

        #region Trigger Mode Properties

        /// <summary>
        /// The enum control and the three trigger switches are separate controls, each bound under
        /// its own name in LoadInScope; nothing in this class keeps them in step.
        /// </summary>
        private readonly EnumAssignerControlViewModel<DynamicEqTriggerMode> _TriggerMode = new EnumAssignerControlViewModel<DynamicEqTriggerMode>();

        private readonly LedSwitchAssignerControlViewModel _TriggerBelow = new LedSwitchAssignerControlViewModel();

        private readonly LedSwitchAssignerControlViewModel _TriggerAbove = new LedSwitchAssignerControlViewModel();

        private readonly LedSwitchAssignerControlViewModel _TriggerAuto = new LedSwitchAssignerControlViewModel();

        private readonly MultiSwitchViewModel _TriggerMultiSwitch;

        public EnumAssignerControlViewModel<DynamicEqTriggerMode> TriggerMode => this._TriggerMode;

        public LedSwitchAssignerControlViewModel TriggerBelow => this._TriggerBelow;

        public LedSwitchAssignerControlViewModel TriggerAbove => this._TriggerAbove;

        public LedSwitchAssignerControlViewModel TriggerAuto => this._TriggerAuto;

        public MultiSwitchViewModel TriggerMultiSwitch => this._TriggerMultiSwitch;

        #endregion

        #region Knob Assigner Controls

        private readonly SelectableRealAssignerControlData _Threshold = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _Ratio = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _Attack = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _Release = new SelectableRealAssignerControlData();

        public SelectableRealAssignerControlData Threshold => this._Threshold;

        public SelectableRealAssignerControlData Ratio => this._Ratio;

        public SelectableRealAssignerControlData Attack => this._Attack;

        public SelectableRealAssignerControlData Release => this._Release;

        #endregion

        #region String value display viewmodels

        private readonly bool _StringVms;

        private readonly ValueDisplayStringViewModel _ThresholdStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _RatioStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _AttackStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _ReleaseStr = new ValueDisplayStringViewModel();

        public ValueDisplayStringViewModel ThresholdStr => this._ThresholdStr;

        public ValueDisplayStringViewModel RatioStr => this._RatioStr;

        public ValueDisplayStringViewModel AttackStr => this._AttackStr;

        public ValueDisplayStringViewModel ReleaseStr => this._ReleaseStr;

        #endregion

        #region Band Colour Properties

        private LedColourType _BandColour;

        /// <summary>
        /// Notifies only on an actual change, so repeated colour events with the same value send no
        /// PropertyChanged.
        /// </summary>
        public LedColourType BandColour
        {
            get => this._BandColour;
            set
            {
                if (this._BandColour != value)
                {
                    this._BandColour = value;
                    this.OnPropertyChanged(nameof(this.BandColour));
                }
            }
        }

        #endregion

        #region ISelectableLoadableAssignerViewModel Members


        private readonly IEnumerable<SelectableRealAssignerControlData> _SelectableVms;

        /// <summary>
        /// Private here, unlike the EQ child's list, because only the selection handler reads it.
        /// </summary>
        private IEnumerable<SelectableRealAssignerControlData> SelectableVms => this._SelectableVms;

        #endregion


        private void OnEQFreqMainColorChange(object sender, EventArgs e)
        {
            this.BandColour = this.EQ.Freq.RealValueViewModel.MainColour;
        }

        /// <summary>
        /// Runs on every select-LED change, whether a LED turned on or off. It sends one press to
        /// IsSelected if at least one of the eight LEDs is lit, and sends nothing if all are off.
        /// For example, turning off Ratio's LED while Attack's stays lit still sends a press. The
        /// break limits it to one press per event.
        /// </summary>
        private void OnSelectableVmStateChange(object sender, EventArgs e)
        {
            foreach (var vm in this.SelectableVms)
            {
                if (vm.SelectViewModel.BoolLedState)
                {
                    this.IsSelected.SendPress();
                    break;
                }
            }
        }

        /// <summary>
        /// BecomesSelected is raised only when the change leaves IsSelected lit; turning it off
        /// raises nothing.
        /// </summary>
        private void OnIsSelectedStateChange(object sender, EventArgs e)
        {
            if (this.IsSelected.BoolLedState)
                this._BecomesSelected?.Invoke(this, EventArgs.Empty);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Builds the band prefix, for example "Band2." for band 2. The extended scope is used
            // for both the children and this band's own controls.
            var scope = assignerScope.Extend("Band" + this.BandNum + ".");

            // Children are loaded into the extended scope before this band's own controls are
            // bound. EQ and TriggerMultiSwitch get no names in the dictionaries below.
            this.LoadAllScopedChildren(scope);

            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.IsSelected, "IsSelected" },
                { this.Reset, "Reset" },
                { this.ScListen, "ScListen" },
                { this.TriggerMode, "TriggerMode" },
                { this.TriggerBelow, "TriggerBelow" },
                { this.TriggerAbove, "TriggerAbove" },
                { this.TriggerAuto, "TriggerAuto" },
                { this.Threshold, "Threshold" },
                { this.Ratio, "Ratio" },
                { this.Attack, "Attack" },
                { this.Release, "Release" },
            });

            // The string views are bound in the extended scope under the knob name plus ".Str",
            // for example "Threshold.Str", and only if they were created in the constructor.
            if (this._StringVms)
            {
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.ThresholdStr, "Threshold.Str" },
                    { this.RatioStr, "Ratio.Str" },
                    { this.AttackStr, "Attack.Str" },
                    { this.ReleaseStr, "Release.Str" },
                });
            }
        }
    }
}
