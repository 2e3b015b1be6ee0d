using System;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Returns values representing states of C Series gate LEDs based on information received from meters,
    /// passing LED intensities in the range [0.0, 1.0] to other objects used for animating LED colors on a display.
    /// </summary>
    public class MeteredCSeriesGateTrafficLightLevel : IMeteredGateTrafficLightLevel
    {
        // Message passed on DSP network from DSP host to C Series gate plug-ins to trigger gate state changes.
        private enum GateState
        {
            NoMessage = 0, // LED states: all off
            Closed = 1, // LED states: closed LED on
            Opening = 2, // LED states: transition LED on
            Closing = 3, // LED states: closed and transition LEDs on
            Open = 4 // LED states: open LED on
        };

        // These constants represent values, sent by DSP host on the DSP data network, to be used when driving
        // the LEDs into the corresponding gate state
        private const double OpeningMessage = (double) GateState.Opening;
        private const double ClosedMessage = (double) GateState.Closed;
        private const double ClosingMessage = (double) GateState.Closing;
        private const double OpenMessage = (double)GateState.Open;

        private SingleMeterBarInfo _meterInfo = null;

        private GateState _state = GateState.NoMessage;

        /// <summary>
        /// Creates level object with meter not yet set and no gate message.
        /// </summary>
        public MeteredCSeriesGateTrafficLightLevel() 
        {
            _state = GateState.NoMessage;
        }

        /// <summary>
        /// Used to retrieve or change the meter represented by this level bean.
        /// </summary>
        public SingleMeterBarInfo MeterInfo
        {
            get { return _meterInfo; }
            set { _meterInfo = value; }
        }

        /// <summary>
        /// This gate never reports its meter as switched off by the host.
        /// </summary>
        public bool MeterOffViaDsp
        {
            get { return false; }
        }

        public double ClosedLedIntensity
        {
            get
            {

                // Closing lights both the closed and transition LEDs, so each intensity getter
                // checks its own set of states.
                if (_state == GateState.Closed || _state == GateState.Closing)
                    // Drive the closed LED when the gate is closed or closing
                    return 1;
                else
                    return 0;
            }
        }

        public double TransitionLedIntensity
        {
            get
            {
                if (_state == GateState.Closing || _state == GateState.Opening)
                    // Drive the middle LED to represent the transitional state (yellow) when moving between gate states
                    return 1;
                else
                    return 0;
            }
        }

        public double OpenLedIntensity
        {
            get
            {
                if (_state == GateState.Open)
                    // Drive the open LED when the gate is open
                    return 1;
                else
                    return 0;
            }
        }

        public void Refresh()
        {
            double max = double.NaN;  // Exception flag

            if (MeterInfo != null)
            {
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    double newLevel = MeterSlots.GetRawMeterValue(entry);
                    // CompareTo orders NaN below every number, so the first real reading always
                    // replaces the NaN seed and later readings keep the largest; a NaN entry never
                    // replaces a real maximum.
                    if (max.CompareTo(newLevel) < 0) // NaN-safe compare; max is always less than NaN
                        max = newLevel;
                }
            }

            // NaN here means no meter set, no entries, or every entry NaN; all three show every
            // LED off.
            if (double.IsNaN(max))
            {
                _state = GateState.NoMessage;  // Default (no message) state
                return;
            }
            // Only an exact match to 1, 2, 3 or 4 selects a state; any other value, such as 2.5 or
            // 0, falls back to NoMessage with all LEDs off.
            _state = max.Equals(ClosedMessage) ? GateState.Closed : max.Equals(ClosingMessage) ? GateState.Closing : max.Equals(OpeningMessage) ? GateState.Opening : max.Equals(OpenMessage)? GateState.Open : GateState.NoMessage;
        }

        /// <summary>
        /// Set gate state back to the default (no message) state.
        /// </summary>
        public void Reset()
        {
            _state = GateState.NoMessage;// Default (no message) state
        }
    }
}
