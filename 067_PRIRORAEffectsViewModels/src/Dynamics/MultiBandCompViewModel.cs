/*
 * Builds the view model for a multiband compressor effect with three bands (low, mid and high).
 * Each band has press and hold switches grouped into a multi-switch, a status LED and a
 * compression meter, and the effect also has shared crossover and dynamics parameters plus four
 * solo-source switches. The constructor creates every control and registers them as children. It
 * also keeps SelectedSoloSourceName in step with the solo-source switch whose LED is lit.
 * LoadInScope binds each control to a named assigner control in the given scope, using a fixed
 * name table and then generated names for the solo-source switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    public class MultiBandCompViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public MultiBandCompViewModel()
        {
            // The four solo-source switches are created first because DetermineSelected and
            // SoloSourceMultiSwitch below both read this array. Their array order later sets their
            // names, from SoloSource0 to SoloSource3.
            SoloSourceSwitches = Enumerable.Range(0, 4).Select(f => new LedSwitchAssignerControlViewModel()).ToArray();
            foreach (var soloSourceSwitch in SoloSourceSwitches)
            {
                // Any LED change on any solo-source switch rescans all four, so the selected name
                // never lags behind the switch states.
                soloSourceSwitch.BoolLedStateChanged += Selected_Changed;
            }
            // Sets the initial name from the switches' starting LED states. If none is lit, the
            // name stays empty.
            DetermineSelected();
            // Each argument assigns a property and passes it on. C# evaluates arguments left to
            // right, so each band's Press and Hold properties are set before the
            // MultiSwitchViewModel that groups them is built. The solo-source switches are added
            // only through SoloSourceMultiSwitch, not one by one.
            AddChildren(
                UseExternalKey = new LedSwitchAssignerControlViewModel(),
                SidechainSolo = new LedSwitchAssignerControlViewModel(),
                BandLowPress = new LedSwitchAssignerControlViewModel(),
                BandLowHold = new LedSwitchAssignerControlViewModel(),
                BandLowStatus = new LedAssignerControlViewModel(),
                BandLowMultiSwitch = new MultiSwitchViewModel(new[] { BandLowPress, BandLowHold }),
                BandMidPress = new LedSwitchAssignerControlViewModel(),
                BandMidHold = new LedSwitchAssignerControlViewModel(),
                BandMidStatus = new LedAssignerControlViewModel(),
                BandMidMultiSwitch = new MultiSwitchViewModel(new[] { BandMidPress, BandMidHold }),
                BandHighPress = new LedSwitchAssignerControlViewModel(),
                BandHighHold = new LedSwitchAssignerControlViewModel(),
                BandHighStatus = new LedAssignerControlViewModel(),
                BandHighMultiSwitch = new MultiSwitchViewModel(new[] { BandHighPress, BandHighHold }),
                LowFreq = new SelectableRealAssignerControlData(),
                HighFreq = new SelectableRealAssignerControlData(),
                Threshold = new SelectableRealAssignerControlData(),
                Ratio = new SelectableRealAssignerControlData(),
                Attack = new SelectableRealAssignerControlData(),
                Release = new SelectableRealAssignerControlData(),
                Knee = new SelectableRealAssignerControlData(),
                MaxGR = new SelectableRealAssignerControlData(),
                MakeUpGain = new SelectableRealAssignerControlData(),
                CompressionMeterLow = new MeterViewModel(),
                CompressionMeterMid = new MeterViewModel(),
                CompressionMeterHigh = new MeterViewModel(),
                SoloSourceMultiSwitch = new MultiSwitchViewModel(SoloSourceSwitches)
            );
        }
        public EffectsRackType EffectType { get { return EffectsRackType.MultiBandCompressor; } }
        public LedSwitchAssignerControlViewModel UseExternalKey { get; private set; }
        public LedSwitchAssignerControlViewModel SidechainSolo { get; private set; }
        public LedSwitchAssignerControlViewModel BandLowPress { get; private set; }
        public LedSwitchAssignerControlViewModel BandLowHold { get; private set; }
        public LedAssignerControlViewModel BandLowStatus { get; private set; }
        public MultiSwitchViewModel BandLowMultiSwitch { get; private set; }
        public LedSwitchAssignerControlViewModel BandMidPress { get; private set; }
        public LedSwitchAssignerControlViewModel BandMidHold { get; private set; }
        public LedAssignerControlViewModel BandMidStatus { get; private set; }
        public MultiSwitchViewModel BandMidMultiSwitch { get; private set; }
        public LedSwitchAssignerControlViewModel BandHighPress { get; private set; }
        public LedSwitchAssignerControlViewModel BandHighHold { get; private set; }
        public LedAssignerControlViewModel BandHighStatus { get; private set; }
        public MultiSwitchViewModel BandHighMultiSwitch { get; private set; }
        public SelectableRealAssignerControlData LowFreq { get; private set; }
        public SelectableRealAssignerControlData HighFreq { get; private set; }
        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Ratio { get; private set; }
        public SelectableRealAssignerControlData Attack { get; private set; }
        public SelectableRealAssignerControlData Release { get; private set; }
        public SelectableRealAssignerControlData Knee { get; private set; }
        public SelectableRealAssignerControlData MaxGR { get; private set; }
        public SelectableRealAssignerControlData MakeUpGain { get; private set; }
        public MeterViewModel CompressionMeterLow { get; private set; }
        public MeterViewModel CompressionMeterMid { get; private set; }
        public MeterViewModel CompressionMeterHigh { get; private set; }
        public MultiSwitchViewModel SoloSourceMultiSwitch { get; private set; }
        /// <summary>
        /// Index order in this array fixes each switch's SoloSource name in LoadInScope.
        /// </summary>
        public LedSwitchAssignerControlViewModel[] SoloSourceSwitches { get; private set; }
        
        private string _selectedSoloSourceName = string.Empty;
        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string SelectedSoloSourceName
        {
            get { return _selectedSoloSourceName; }
            set
            {
                _selectedSoloSourceName = value;
                OnPropertyChanged("SelectedSoloSourceName");
            }
        }

        /// <summary>
        /// Takes the first switch in array order whose LED is on. For example, if switches 1 and 3
        /// are both lit, the name is switch 1's LongFunctionLegend. With none lit, the name falls
        /// back to the empty string.
        /// </summary>
        private void DetermineSelected()
        {
            foreach (var soloSourceSwitch in SoloSourceSwitches)
            {
                if (!soloSourceSwitch.BoolLedState)
                    continue;

                SelectedSoloSourceName = soloSourceSwitch.LongFunctionLegend;
                return;
            }

            SelectedSoloSourceName = string.Empty;
        }
        /// <summary>
        /// Ignores the sender and the event data and rescans every switch, so it doesn't matter
        /// which switch changed.
        /// </summary>
        private void Selected_Changed(object sender, EventArgs e)
        {
            DetermineSelected();
        }

        /// <summary>
        /// Only the individual switches, LEDs, parameters and meters are bound by name. The
        /// multi-switch groupings are not in either table. Some names differ from the property
        /// names, such as SidechainSolo to "ScSolo" and MakeUpGain to "MakeUp".
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {UseExternalKey, "UseExternalKey"},
                {SidechainSolo, "ScSolo"},
                {BandLowPress, "LowButton.PressButton"},
                {BandLowHold, "LowButton.PressHoldButton"},
                {BandLowStatus, "LowButton.StatusLed"},
                {BandMidPress, "MidButton.PressButton"},
                {BandMidHold, "MidButton.PressHoldButton"},
                {BandMidStatus, "MidButton.StatusLed"},
                {BandHighPress, "HighButton.PressButton"},
                {BandHighHold, "HighButton.PressHoldButton"},
                {BandHighStatus, "HighButton.StatusLed"},
                {LowFreq, "LowFreq"},
                {HighFreq, "HighFreq"},
                {Threshold, "Threshold"},
                {Ratio, "Ratio"},
                {Attack, "Attack"},
                {Release, "Release"},
                {Knee, "Knee"},
                {MaxGR, "MaxGR"},
                {MakeUpGain, "MakeUp"},
                {CompressionMeterLow, "CompMeterLow"},
                {CompressionMeterMid, "CompMeterMid"},
                {CompressionMeterHigh, "CompMeterHigh"}
            });

            // Each switch's name comes from its position in the array. For example, the third
            // switch, at index 2, becomes "SoloSource2". The cast is needed because the dictionary
            // is keyed by the interface, and the four switches are distinct instances, so
            // ToDictionary gets no duplicate keys.
            assignerScope.BuildAssignerControls(SoloSourceSwitches.ToDictionary(captionSet => (IBuildsAssignerControl) captionSet, captionSet => "SoloSource" + Array.IndexOf(SoloSourceSwitches, captionSet)));

        }
    }

}
