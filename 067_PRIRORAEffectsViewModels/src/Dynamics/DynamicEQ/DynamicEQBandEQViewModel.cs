/*
 * Groups the equalizer controls of one dynamic EQ band: three LED switches choosing the band type,
 * wrapped in a MultiSwitchViewModel, and four selectable real-valued knobs, each optionally paired
 * with a string display view model. The constructor makes all of them children, puts the knobs
 * into SelectableVms for DynamicEQBandViewModel to merge with its own, and subscribes to the type
 * switches so TypeLabel follows whichever one is lit. LoadInScope then binds each control to a
 * name in the scope it is given; the string views are bound only when the constructor created
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
    public class DynamicEQBandEQViewModel :
        ContainerViewModel,
        ILoadsInAssignerScope
    {
        /// <summary>
        /// The same three switch instances go into the MultiSwitchViewModel and into
        /// _ParentContainerVms, so the switch group and the label both follow one shared state.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _TypeBell = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel _TypeLowShelf = new LedSwitchAssignerControlViewModel();
        private readonly LedSwitchAssignerControlViewModel _TypeHighShelf = new LedSwitchAssignerControlViewModel();
        private readonly MultiSwitchViewModel _TypeMultiSwitch;

        private string _TypeLabel;

        /// <summary>
        /// makeStringVms decides once whether the four string views become children and are bound
        /// in LoadInScope; stringVmsInputTextIncludesUnits is applied to them only in that case.
        /// </summary>
        public DynamicEQBandEQViewModel(bool makeStringVms = false, bool stringVmsInputTextIncludesUnits = true)
        {
            this._StringVms = makeStringVms;

            // The multi-switch is built inside the argument list because it needs the three switch
            // fields, which already exist from their initializers, and it is readonly, so the
            // constructor is the only place it can be set.
            this.AddChildren(this._TypeMultiSwitch = new MultiSwitchViewModel(new[]
            {
                this._TypeBell,
                this._TypeLowShelf,
                this._TypeHighShelf
            }),
            this._Freq,
            this._StaticGain,
            this._GainRange,
            this._Q);

            if (this._StringVms)
            {
                this.AddChildren(this._FreqStr,
                                 this._StaticGainStr,
                                 this._GainRangeStr,
                                 this._QStr);

                this.FreqStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.StaticGainStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.GainRangeStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
                this.QStr.InputTextIncludesUnits = stringVmsInputTextIncludesUnits;
            }

            // Holds only the four knobs, in the order Freq, StaticGain, GainRange, Q, and not the
            // switches or string views.
            this._SelectableVms = new[]
            {
                this.Freq,
                this.StaticGain,
                this.GainRange,
                this.Q,
            };

            this._ParentContainerVms = new[]
            {
                this.TypeBell,
                this.TypeLowShelf,
                this.TypeHighShelf,
            };

            foreach (var vm in this._ParentContainerVms)
                vm.BoolLedStateChanged += this.OnParentContainerVmStateChange;

            // Called once directly so TypeLabel matches the switches' initial states before any
            // change event arrives; with no switch lit it starts as the empty string.
            this.OnParentContainerVmStateChange();
        }

        #region Band Type Properties

        public LedSwitchAssignerControlViewModel TypeBell => this._TypeBell;

        public LedSwitchAssignerControlViewModel TypeLowShelf => this._TypeLowShelf;

        public LedSwitchAssignerControlViewModel TypeHighShelf => this._TypeHighShelf;

        public MultiSwitchViewModel TypeMultiSwitch => this._TypeMultiSwitch;

        /// <summary>
        /// PropertyChanged is raised only when the text actually differs, so an event that leaves
        /// the same switch lit sends no notification.
        /// </summary>
        public string TypeLabel
        {
            get => this._TypeLabel;
            set
            {
                if (this._TypeLabel != value)
                {
                    this._TypeLabel = value;
                    this.OnPropertyChanged(nameof(this.TypeLabel));
                }
            }
        }

        #endregion

        #region Knob Assigner Controls

        private readonly SelectableRealAssignerControlData _Freq = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _StaticGain = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _GainRange = new SelectableRealAssignerControlData();

        private readonly SelectableRealAssignerControlData _Q = new SelectableRealAssignerControlData();

        public SelectableRealAssignerControlData Freq => this._Freq;

        public SelectableRealAssignerControlData StaticGain => this._StaticGain;

        public SelectableRealAssignerControlData GainRange => this._GainRange;

        public SelectableRealAssignerControlData Q => this._Q;


        private readonly bool _StringVms;

        private readonly ValueDisplayStringViewModel _FreqStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _StaticGainStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _GainRangeStr = new ValueDisplayStringViewModel();

        private readonly ValueDisplayStringViewModel _QStr = new ValueDisplayStringViewModel();

        public ValueDisplayStringViewModel FreqStr => this._FreqStr;

        public ValueDisplayStringViewModel StaticGainStr => this._StaticGainStr;

        public ValueDisplayStringViewModel GainRangeStr => this._GainRangeStr;

        public ValueDisplayStringViewModel QStr => this._QStr;

        #endregion

        #region ISelectableLoadableAssignerViewModel Members

        private readonly IEnumerable<SelectableRealAssignerControlData> _SelectableVms;

        public IEnumerable<SelectableRealAssignerControlData> SelectableVms => this._SelectableVms;

        #endregion


        private readonly LedSwitchAssignerControlViewModel[] _ParentContainerVms;

        private void OnParentContainerVmStateChange(object sender = null, EventArgs e = null)
        {
            // If several switches are lit, Bell takes priority over LowShelf and LowShelf over
            // HighShelf, following the array order; with none lit, or a null LongFunctionLegend,
            // the label becomes "". Sender and args are unused, which lets the constructor call
            // this with no arguments.
            this.TypeLabel = this._ParentContainerVms.FirstOrDefault(vm => vm.BoolLedState)?.LongFunctionLegend ?? "";
        }

        /// <summary>
        /// Names are bound exactly as written, relative to assignerScope; this method adds no band
        /// prefix of its own.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.TypeBell, "TypeBell" },
                { this.TypeLowShelf, "TypeLowShelf" },
                { this.TypeHighShelf, "TypeHighShelf" },
                { this.Freq, "Freq" },
                { this.StaticGain, "StaticGain" },
                { this.GainRange, "GainRange" },
                { this.Q, "Q" },
            });

            if (this._StringVms)
            {
                // Each string view is bound under its knob's name with ".Str" appended, for
                // example "Freq.Str".
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.FreqStr, "Freq.Str" },
                    { this.StaticGainStr, "StaticGain.Str" },
                    { this.GainRangeStr, "GainRange.Str" },
                    { this.QStr, "Q.Str" },
                });
            }
        }
    }
}
