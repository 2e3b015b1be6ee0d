using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TelviLor.AssignerControls
{
    /// <summary>
    /// Handles displaying and applying assigner value on a ring of LEDs.
    /// </summary>
    public class LedRingDisplay : IDisplayer
    {
        /// <summary>
        /// Warnings below Information are filtered out, so the Verbose LED dump in UpdateLeds is
        /// skipped unless the switch is raised.
        /// </summary>
        static readonly SeverityTraceSource trace = new SeverityTraceSource("LedRingDisplay", SourceLevels.Information);

        private readonly List<ILedDimmer> ledDimmers = new List<ILedDimmer>();

        private IReadOnlyList<double> displayValues;

        /// <summary>
        /// All zeros, sized to the LED count; used to blank the ring when a prepare is not for
        /// local control.
        /// </summary>
        private readonly IReadOnlyList<double> blankValues;

        private readonly IReadOnlyList<TileLed> leds;
        /// <summary>
        /// Brightness levels in ascending slots; an LED value in [0,1] is mapped onto one slot by
        /// UpdateLed.
        /// </summary>
        private readonly double[] supportedLedBrightnessPercentages;

        private ILaw law;

        private NetworkTypes.BarValueDisplayMode displayType;

        /// <summary>
        /// Written under lockObject on every prepare.
        /// </summary>
        private PrepareEventArgs lastPrepare;

        /// <summary>
        /// Guards displayType and law so a value is never converted with a mode from one prepare
        /// and a law from another.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// Initializes a new LedRingDisplay instance to display values on a ring of LEDs
        /// </summary>
        /// <param name="leds">The LEDs in their display order.</param>
        /// <param name="supportedLedBrightnessPercentages">
        /// An array containing each supported LED brightness for this display
        ///  as a percentage from 0 to 100, or a default if null is passed.
        /// </param>
        public LedRingDisplay(IReadOnlyList<TileLed> leds, double[] supportedLedBrightnessPercentages = null)
        {
            this.leds = leds;

            //If no supported brightness values are passed, the LEDs in this display can be on or off.
            this.supportedLedBrightnessPercentages = supportedLedBrightnessPercentages ?? new[] { 0.0, 100.0 };

            //Stores the last values set to the LEDs so that they can be refreshed later,
            //e.g. when the brightness changes.
            blankValues = new double[leds.Count];
            displayValues = blankValues;
        }

        /// <summary>
        /// Registers a LedDimmer instance for brightness reduction
        /// </summary>
        /// <param name="ledDimmer">An instance with an ILedDimmer interface.</param>
        public void RegisterLedDimmer(ILedDimmer ledDimmer)
        {
            // The list is locked on its own because dimmer events can call UpdateLeds outside
            // lockObject.
            lock (ledDimmers)
                ledDimmers.Add(ledDimmer);
            // The handler is never removed, so the dimmer keeps this display alive.
            ledDimmer.BrightnessFractionChanged += BrightnessChanged;
        }

        private void BrightnessChanged(object sender, EventArgs e)
        {
            // Null means re-show the stored values with the new dimming factor.
            UpdateLeds(null);
        }

        /// <summary>
        /// This method is being called for each new prepare packet that comes in.
        /// </summary>
        /// <param name="e">PrepareEventArgs class, which carries all values that come with the current prepare event.</param>
        void IDisplayer.RequestPrepare(PrepareEventArgs e)
        {
            lock (lockObject)
            {
                // Without local control there is no law, and Value mode leaves the LEDs as
                // computed below, which are all zero.
                if (e.OutputValid != OutputValidity.LocalControl)
                {
                    displayType = BarValueDisplayMode.Value;
                    this.law = null;
                }
                else
                {
                    this.displayType = BarValueDisplayModeHelpers.GetBarValueDisplayMode(e);

                    // Create a law with input clamping off, because we don't care about this being a valid control position.
                    law = LawBuilder.MakeMeALaw
                        (
                            e,
                            1.0,
                            0.0,
                            0.25,
                            false,
                            null
                        );
                }

                // Stored only; ApplyPrepare runs outside the lock with the argument itself.
                lastPrepare = e;
            }

            ApplyPrepare(e);
        }

        /// <summary>
        /// Converts the incoming value to LED values according to the current display mode and shows them.
        /// </summary>
        void IDisplayer.RequestDisplayValue(ValueEventArgs e, bool? bitChanged, uint? bitIndex)
        {
            // Starts all zero, so any mode or input that cannot be shown blanks the ring rather
            // than leaving stale LEDs.
            double[] ledValues = new double[leds.Count];

            lock (lockObject)
            {
                if (displayType != NetworkTypes.BarValueDisplayMode.Value)
                {
                    if (displayType == NetworkTypes.BarValueDisplayMode.BitField)
                    {
                        //Here displaying a bit field is taken to mean 
                        //a DAW led ring with all the LEDS.
                        var dawLedRingValueEventArgs = e as DawLedRingValueEventArgs;
                        if (dawLedRingValueEventArgs != null)
                        {
                            var individualLeds = dawLedRingValueEventArgs.GetIndividualLedStates();
                            // The DAW state maps one to one onto the LEDs; a count mismatch logs
                            // and leaves the ring blank.
                            if (ledValues.Length == individualLeds.Count)
                            {
                                for (var count = 0; count < ledValues.Length; count++)
                                {
                                    ledValues[count] = (individualLeds[count] ? 1.0 : 0.0);
                                }
                            }
                            else
                            {
                                trace.TraceEvent(TraceEventType.Error, "Can't display DawLedRingValueEventArgs with {0} LEDs on display with {1} LEDs", individualLeds.Count, ledValues.Length);
                            }
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Error, "Can't display {0} on bitfield mode display", e.GetType());
                        }
                    }
                    else
                    {
                        //Here we're in bar/half etc mode and we have a real value input.
                        //Lets convert that to a control position, and then display that based on the display format (bar, half etc)

                        double? controlPosition = null;

                        var realValueEventArgs = e as RealValueEventArgs;
                        if (realValueEventArgs != null)
                        {
                            if (law == null)
                            {
                                trace.TraceEvent(TraceEventType.Error, "Can't display RealValueEventArgs in display mode {0} without a Law", displayType);
                            }
                            else
                            {
                                // The law was built without input clamping, so the position can
                                // fall outside 0..1; UpdateLed clamps each LED value later.
                                controlPosition = law.FunctionToControl(realValueEventArgs.RealValue);
                            }
                        }

                        if (controlPosition != null)
                        {
                            GetLedValuesFromControlPosition(controlPosition.Value, displayType, ledValues);
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Error, "Failed to find a Control Position for {0} in display mode {1}", e, displayType);
                        }
                    }
                }

                // Runs inside lockObject so two displays cannot interleave their LED writes.
                UpdateLeds(ledValues);
            }
        }

        /// <summary>
        /// This method Takes a control position and then figures out what values to display on the ring in that scenario
        /// </summary>
        /// <param name="controlPosition"></param>
        /// <param name="displayType"></param>
        /// <param name="ledValues"></param>
        void GetLedValuesFromControlPosition(double controlPosition, NetworkTypes.BarValueDisplayMode displayType, double[] ledValues)
        {
            var numLeds = ledValues.Length;
            switch (displayType)
            {
                case NetworkTypes.BarValueDisplayMode.Bar:
                {
                    //Multiplying by 1.000001 means the top LED will light if controlPosition is 1.0
                    var segmentSize = 1.000001 / numLeds;

                    // Only one LED is lit, the one whose segment holds the position; it is a dot,
                    // not a filled bar.
                    for (var centerLed = 0; centerLed < numLeds; centerLed++)
                    {
                        ledValues[centerLed] = (
                            controlPosition >= (centerLed * segmentSize)
                            && controlPosition < (centerLed + 1) * segmentSize
                                                   ? 1.0
                                                   : 0.0);
                    }
                    break;
                }
                case NetworkTypes.BarValueDisplayMode.HalfBar:
                {
                    // Distance from centre scaled to 0..1: position 0.25 or 0.75 gives 0.5,
                    // filling half of one side.
                    var modPosition = 2.0 * Math.Abs(controlPosition - 0.5);
                    var downward = controlPosition > 0.5;

                    // For an odd count both centre indices are the same LED; for 12 LEDs they are
                    // 5 and 6, with 5 segments on each side.
                    var vals = GetValueListForSegmentCount((numLeds - 1) / 2, modPosition);

                    //Turn on both center two LEDs
                    ledValues[(numLeds - 1) / 2] = 1.0;
                    ledValues[(numLeds) / 2] = 1.0;

                    for (var count = 0; count < vals.Length; count++)
                    {
                        // Above 0.5 the bar grows toward higher indices from the upper centre,
                        // otherwise toward lower indices from the lower centre.
                        var index = (downward
                                         ? (numLeds) / 2 + (count + 1)
                                         : (numLeds - 1) / 2 - (count + 1));
                        ledValues[index] = vals[count];
                    }
                    break;
                }
                case NetworkTypes.BarValueDisplayMode.Punch:
                {
                    var vals = GetValueListForSegmentCount(numLeds - 1, controlPosition);

                    // The first LED always stays lit as the anchor; the remaining LEDs show the
                    // bar.
                    ledValues[0] = 1.0;

                    for (var count = 0; count < vals.Length; count++)
                    {
                        ledValues[(count + 1)] = vals[count];
                    }
                    break;
                }

                case NetworkTypes.BarValueDisplayMode.DownPunch:
                {
                    var vals = GetValueListForSegmentCount(numLeds - 1, 1.0 - controlPosition);

                    ledValues[numLeds - 1] = 1.0;

                    for (var count = 0; count < vals.Length; count++)
                    {
                        // The bar is reversed so it fills downward from the high end toward index
                        // 0.
                        ledValues[count] = vals[(vals.Length - 1 - count)];
                    }
                    break;
                }

                case NetworkTypes.BarValueDisplayMode.Symmetry:
                case NetworkTypes.BarValueDisplayMode.PinchSymmetry:
                {
                    // Symmetry spreads outward from the centre with the raw position;
                    // PinchSymmetry uses distance from 0.5 so both ends of the range light fully.
                    var modPosition = BarValueDisplayMode.Symmetry == displayType ? controlPosition : Math.Abs(2.0 * (controlPosition - 0.5));

                    var vals = GetValueListForSegmentCount(((numLeds - 1) / 2), modPosition);

                    //Turn on both center two LEDs
                    ledValues[(numLeds - 1) / 2] = 1.0;
                    ledValues[(numLeds) / 2] = 1.0;

                    for (var count = 0; count < vals.Length; count++)
                    {
                        var ledVal = vals[count];

                        //Assign the same value to both the upper and lower LED group.
                        ledValues[(numLeds) / 2 + (count + 1)] = ledVal;
                        ledValues[(numLeds - 1) / 2 - (count + 1)] = ledVal;
                    }

                    break;
                }
                default:
                    trace.TraceEvent(TraceEventType.Error, "GetLedValuesFromControlPosition doesn't support display mode {0}", displayType);
                    break;
            }
        }

        /// <summary>
        /// Given a control position (from 0-1) and a bar count, returns an array representing a bar graph style of display
        /// </summary>
        /// <param name="segmentCount">Number of segments to display the bar across</param>
        /// <param name="controlPosition">Control position</param>
        /// <returns>An array where each element is LED for that position of a bar
        /// which goes up to the controlPosition</returns>
        static double[] GetValueListForSegmentCount(int segmentCount, double controlPosition)
        {
            var vals = new double[segmentCount];

            // A segmentCount of 0 (a ring of one or two LEDs in centred modes) makes this infinite
            // and yields an empty array.
            var sliceSize = 1.0 / segmentCount;

            int k;

            // Whole slices under the position are full; e.g. 4 segments at 0.6 gives 1, 1, 0.4, 0.
            for (k = 0; k < segmentCount && controlPosition >= (k + 1) * sliceSize; k++)
            {
                vals[k] = 1.0;
            }

            // At exactly 1.0 every slice is full and k equals segmentCount, so no partial slot is
            // written.
            if (k < segmentCount)
            {
                vals[k] = ((controlPosition / sliceSize) % 1.0);
            }

            return vals;
        }

        /// <summary>
        /// Blanks the LEDs unless the prepare is for local control, and applies the base colour to all LEDs.
        /// </summary>
        /// <param name="e">The prepare data.</param>
        private void ApplyPrepare(PrepareEventArgs e)
        {
            if (e.OutputValid != OutputValidity.LocalControl)
            {
                // Runs outside lockObject and can overlap a concurrent RequestDisplayValue.
                UpdateLeds(blankValues);
            }

            foreach (var led in leds)
            {
                // The colour is set on every prepare, even while the ring is blanked.
                led.MainColour = e.BaseColour;
            }
        }

        private void UpdateLeds(IReadOnlyList<double> ledValues = null)
        {
            //When called without values (e.g. after a brightness change) the last
            //values displayed are shown again.

            if (ledValues != null)
            {
                // The array is kept by reference, so callers must not change it after passing it
                // in.
                displayValues = ledValues;
            }
            else
            {
                ledValues = displayValues;
            }

            //Dimming is a brightness multiplier correction only
            var brightnessAdjustmentFactor = 1.0;
            // Dimmer factors multiply: two dimmers at 0.5 give 0.25.
            lock (ledDimmers)
            {
                foreach (var dimmer in ledDimmers)
                    brightnessAdjustmentFactor *= dimmer.BrightnessFraction;
            }

            if (ledValues.Count == leds.Count)
            {
                for (var count = 0; count < leds.Count; count++)
                {
                    UpdateLed(leds[count], ledValues[count], brightnessAdjustmentFactor);
                }

                if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    trace.TraceEvent(TraceEventType.Verbose,
                                     "Setting LED values to:\n{0}\nBrightnessAdjustmentFactor = {1}",
                                     ledValues.AsString(), brightnessAdjustmentFactor);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, "UpdateLeds: Invalid number of LED values specified: Got {0}, expected {1}.", ledValues.Count, leds.Count); 
            }
        }

        /// <summary>
        /// Given a TileLed and a value for brightness of the LED updates the brightness
        /// </summary>
        /// <param name="led">Led to update brightness of</param>
        /// <param name="ledValue">value between 1 and 0 (What we take to mean full brightness and zero brightness)</param>
        /// <param name="brightnessAdjustmentFactor">adjusts the selected brightness level</param>
        void UpdateLed(TileLed led, double ledValue, double brightnessAdjustmentFactor)
        {
            if (ledValue < 0 || ledValue > 1)
            {
                trace.TraceEvent(TraceEventType.Error, "UpdateLed given invalid ledValue {0}", ledValue);
                ledValue = RangeLimitHelper.RangeLimit(ledValue, 0.0, 1.0);
            }

            var ledBrightnessLevelCount = supportedLedBrightnessPercentages.Length;
            // Splits [0,1] into equal slots, one per level; the Min keeps 1.0 in the top slot.
            // With {0,100}, any value of 0.5 or more is full on.
            var ledBrightnessLevel = Math.Min((int) (ledValue * ledBrightnessLevelCount), ledBrightnessLevelCount - 1);

            var valueToSet = supportedLedBrightnessPercentages[ledBrightnessLevel] * brightnessAdjustmentFactor;
            led.MainBrightnessPercentage = (float)valueToSet;
            // Status follows the dimmed result, so full dimming turns the LED off rather than
            // showing it lit at zero.
            led.LedStatus = valueToSet > 0.0 ? LedStatus.SolidOn : LedStatus.Off;
        }
    }
}
