/*
 * Builds the view model for a dynamic EQ effect. It holds four bands, each with press,
 * press-and-hold and status LED controls, plus shared parameter controls, four band meters,
 * filter-type switches and a row of solo-section switches whose count depends on the rack type.
 * The constructor creates every control, registers it as a child, and subscribes to each solo
 * switch so that SelectedSoloSectionName tracks the first lit switch. LoadInScope then binds each
 * control to an assigner scope under a string key, with the solo switches keyed by their array
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    /// <summary>
    /// Implements ILoadsInAssignerScope, so a caller passes an AssignerScope to LoadInScope to
    /// connect the controls created here.
    /// </summary>
    public class DynamicEQViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Everything is created here and the properties have private setters, so the set of
        /// controls is fixed once the object exists.
        /// </summary>
        public DynamicEQViewModel(EffectsRackType fxType)
        {
            EffectType = fxType;

            // Any rack type other than the three checked below leaves this at 0.
            int numSoloSections = 0;

            if (EffectType == EffectsRackType.DynamicEQChannel)
                numSoloSections = 4;
            else if (EffectType == EffectsRackType.DynamicEQStereo)
                numSoloSections = 1;
            else if (EffectType == EffectsRackType.DynamicEQBus)
                numSoloSections = 2;

            // Creates numSoloSections + 1 switches: channel gives 5, stereo 2, bus 3, and any
            // other type 1. The array must exist before AddChildren because SoloSectionMultiSwitch
            // is built from it.
            SoloSectionSwitches = Enumerable.Range(0, numSoloSections + 1)
                .Select(i => new LedSwitchAssignerControlViewModel()).ToArray();

            // Every solo switch raises BoolLedStateChanged into the same handler, which rescans
            // the whole array rather than using the sender.
            foreach (var sw in SoloSectionSwitches)
                sw.BoolLedStateChanged += SoloSectionSwitchToggled;

            // Gives SelectedSoloSectionName its first value from the switches' initial LED states,
            // which is an empty string if none is lit.
            UpdateSelectedSoloSectionName();

            // Arguments are evaluated left to right, so each Press and Hold pair and the three
            // FiltType switches are assigned before the MultiSwitchViewModel that groups them.
            // Moving a group above its members would hand it null entries.
            AddChildren(
                Band1Press = new LedSwitchAssignerControlViewModel(),
                Band1Hold = new LedSwitchAssignerControlViewModel(),
                Band1Status = new LedAssignerControlViewModel(),
                Band1MultiSwitch = new MultiSwitchViewModel(new[]
                {
                    Band1Press, Band1Hold
                }),
                Band2Press = new LedSwitchAssignerControlViewModel(),
                Band2Hold = new LedSwitchAssignerControlViewModel(),
                Band2Status = new LedAssignerControlViewModel(),
                Band2MultiSwitch = new MultiSwitchViewModel(new[]
                {
                    Band2Press, Band2Hold
                }),
                Band3Press = new LedSwitchAssignerControlViewModel(),
                Band3Hold = new LedSwitchAssignerControlViewModel(),
                Band3Status = new LedAssignerControlViewModel(),
                Band3MultiSwitch = new MultiSwitchViewModel(new[]
                {
                    Band3Press, Band3Hold
                }),
                Band4Press = new LedSwitchAssignerControlViewModel(),
                Band4Hold = new LedSwitchAssignerControlViewModel(),
                Band4Status = new LedAssignerControlViewModel(),
                Band4MultiSwitch = new MultiSwitchViewModel(new[]
                {
                    Band4Press, Band4Hold
                }),
                UseExternalKey = new LedSwitchAssignerControlViewModel(),
                ScSolo = new LedSwitchAssignerControlViewModel(),
                Freq = new SelectableRealAssignerControlData(),
                Q = new SelectableRealAssignerControlData(),
                Gain = new SelectableRealAssignerControlData(),
                Threshold = new SelectableRealAssignerControlData(),
                Ratio = new SelectableRealAssignerControlData(),
                Attack = new SelectableRealAssignerControlData(),
                Release = new SelectableRealAssignerControlData(),

                MeterBand1 = new MeterViewModel(),
                MeterBand2 = new MeterViewModel(),
                MeterBand3 = new MeterViewModel(),
                MeterBand4 = new MeterViewModel(),

                SoloSectionMultiSwitch = new MultiSwitchViewModel(SoloSectionSwitches),

                FilterButtonLabel = new LabelDisplayViewModel(),
                FiltTypeBell = new LedSwitchAssignerControlViewModel(),
                FiltTypeLowShelf = new LedSwitchAssignerControlViewModel(),
                FiltTypeHighShelf = new LedSwitchAssignerControlViewModel(),
                FilterTypeMultiSwitch = new MultiSwitchViewModel(new List<LedSwitchAssignerControlViewModel>
                {
                    FiltTypeBell, FiltTypeLowShelf, FiltTypeHighShelf
                })
            );
        }

        #region Band1 Controls
        /// <summary>
        /// Band1Press and Band1Hold are grouped by Band1MultiSwitch, while Band1Status sits outside
        /// that group. Bands 2 to 4 follow the same pattern.
        /// </summary>
        public LedSwitchAssignerControlViewModel Band1Press { get; private set; }
        public LedSwitchAssignerControlViewModel Band1Hold { get; private set; }
        public LedAssignerControlViewModel Band1Status { get; private set; }

        public MultiSwitchViewModel Band1MultiSwitch { get; private set; }
        #endregion

        #region Band2 Controls
        public LedSwitchAssignerControlViewModel Band2Press { get; private set; }
        public LedSwitchAssignerControlViewModel Band2Hold { get; private set; }
        public LedAssignerControlViewModel Band2Status { get; private set; }

        public MultiSwitchViewModel Band2MultiSwitch { get; private set; }
        #endregion

        #region Band3 Controls
        public LedSwitchAssignerControlViewModel Band3Press { get; private set; }
        public LedSwitchAssignerControlViewModel Band3Hold { get; private set; }
        public LedAssignerControlViewModel Band3Status { get; private set; }

        public MultiSwitchViewModel Band3MultiSwitch { get; private set; }
        #endregion

        #region Band4 Controls
        public LedSwitchAssignerControlViewModel Band4Press { get; private set; }
        public LedSwitchAssignerControlViewModel Band4Hold { get; private set; }
        public LedAssignerControlViewModel Band4Status { get; private set; }

        public MultiSwitchViewModel Band4MultiSwitch { get; private set; }
        #endregion

        #region Hidden
        /// <summary>
        /// Read only in the constructor, where it picks the number of solo-section switches.
        /// </summary>
        public EffectsRackType EffectType { get; private set; }
        #endregion

        #region Global
        public LedSwitchAssignerControlViewModel UseExternalKey { get; private set; }
        public LedSwitchAssignerControlViewModel ScSolo { get; private set; }
        /// <summary>
        /// One instance each of these parameter controls, shared by the whole effect rather than
        /// repeated per band.
        /// </summary>
        public SelectableRealAssignerControlData Freq { get; private set; }
        public SelectableRealAssignerControlData Q { get; private set; }
        public SelectableRealAssignerControlData Gain { get; private set; }
        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Ratio { get; private set; }
        public SelectableRealAssignerControlData Attack { get; private set; }
        public SelectableRealAssignerControlData Release { get; private set; }

        public MeterViewModel MeterBand1 { get; private set; }
        public MeterViewModel MeterBand2 { get; private set; }
        public MeterViewModel MeterBand3 { get; private set; }
        public MeterViewModel MeterBand4 { get; private set; }

        public LabelDisplayViewModel FilterButtonLabel { get; private set; }
        public LedSwitchAssignerControlViewModel FiltTypeBell { get; private set; }
        public LedSwitchAssignerControlViewModel FiltTypeLowShelf { get; private set; }
        public LedSwitchAssignerControlViewModel FiltTypeHighShelf { get; private set; }
        public MultiSwitchViewModel SoloSectionMultiSwitch { get; private set; }

        /// <summary>
        /// The order of this array decides both which lit switch wins in
        /// UpdateSelectedSoloSectionName and the "SoloSection" + index keys in LoadInScope.
        /// </summary>
        public LedSwitchAssignerControlViewModel[] SoloSectionSwitches { get; private set; }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value has not
        /// changed.
        /// </summary>
        public string SelectedSoloSectionName
        {
            get { return _selectedSoloSectionName; }
            set
            {
                _selectedSoloSectionName = value;
                OnPropertyChanged("SelectedSoloSectionName");
            }
        }

        public MultiSwitchViewModel FilterTypeMultiSwitch { get; private set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Takes the LongFunctionLegend of the first switch in array order whose BoolLedState is
        /// true. For example, if switches 0 and 2 are both lit, switch 0's legend is used. If none
        /// is lit, the name becomes an empty string.
        /// </summary>
        private void UpdateSelectedSoloSectionName()
        {
            foreach (LedSwitchAssignerControlViewModel soloSectionSwitch in SoloSectionSwitches)
            {
                if (soloSectionSwitch.BoolLedState)
                {
                    SelectedSoloSectionName = soloSectionSwitch.LongFunctionLegend;
                    return;
                }
            }

            SelectedSoloSectionName = string.Empty;
        }

        /// <summary>
        /// Recomputes the name from all switches, so it does not matter which switch raised the
        /// event.
        /// </summary>
        private void SoloSectionSwitchToggled(object sender, EventArgs e)
        {
            UpdateSelectedSoloSectionName();
        }


        #endregion

        #region ILoadInAssignerScope Members

        /// <summary>
        /// Makes two BuildAssignerControls calls: one with fixed keys for the band, global, meter
        /// and filter controls, and one for the variable-length solo-section array.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The band controls share the prefix F1Button to F4Button, followed by PressButton,
            // PressHoldButton or StatusLed. The other controls use their property name as the key.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                {Band1Press,"F1Button.PressButton"},
                {Band1Hold,"F1Button.PressHoldButton"},
                {Band1Status,"F1Button.StatusLed"},
                
                {Band2Press,"F2Button.PressButton"},
                {Band2Hold,"F2Button.PressHoldButton"},
                {Band2Status,"F2Button.StatusLed"},
                
                {Band3Press,"F3Button.PressButton"},
                {Band3Hold,"F3Button.PressHoldButton"},
                {Band3Status,"F3Button.StatusLed"},
                
                {Band4Press,"F4Button.PressButton"},
                {Band4Hold,"F4Button.PressHoldButton"},
                {Band4Status,"F4Button.StatusLed"},

                {UseExternalKey, "UseExternalKey"},
                {ScSolo, "ScSolo"},
                {Freq, "Freq"},
                {Q, "Q"},
                {Gain, "Gain"},
                {Threshold, "Threshold"},
                {Ratio, "Ratio"},
                {Attack, "Attack"},
                {Release, "Release"},

                {MeterBand1, "MeterBand1"},
                {MeterBand2, "MeterBand2"},
                {MeterBand3, "MeterBand3"},
                {MeterBand4, "MeterBand4"},
                
                {FilterButtonLabel, "FilterButtonLabel"},
                {FiltTypeBell, "FiltTypeBell"},
                {FiltTypeLowShelf, "FiltTypeLowShelf"},
                {FiltTypeHighShelf, "FiltTypeHighShelf"}
            });

            // Each key is "SoloSection" plus the switch's index, so a channel rack produces
            // SoloSection0 through SoloSection4 and a stereo rack produces SoloSection0 and
            // SoloSection1.
            assignerScope.BuildAssignerControls(SoloSectionSwitches.ToDictionary(x => (IBuildsAssignerControl)x,
                x => "SoloSection" + Array.IndexOf(SoloSectionSwitches, x)));
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing field for SelectedSoloSectionName, first written by the
        /// UpdateSelectedSoloSectionName call in the constructor.
        /// </summary>
        private string _selectedSoloSectionName;

        #endregion
    }
}
