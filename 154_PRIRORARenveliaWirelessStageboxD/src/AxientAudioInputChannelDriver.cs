/*
 * Models one wireless audio input channel whose controls are sent over a serial connection shared
 * with its device. BuildRange creates a numbered run of channels, all given the same serial host.
 * BuildParameters must run first: it creates the name, label, gain, mute, RF and battery
 * parameters, links each serial one to that host, and attaches them all. Afterwards
 * UpdateFromMeterData turns raw RF meter readings into a bar count on a locally computed
 * parameter, which stays disabled until the first usable reading arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
    public class AxientAudioInputChannelDriver : AudioInputChannel
    {
        [NotNull]
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RenveliaWirelessStagebox.Driver.AxientAudioInputChannelDriver");
        [NotNull]
        private readonly IHostsSerialConnection _serialConnectionHost;
        /// <summary>
        /// Computed here from meter data rather than read over serial; null until BuildParameters
        /// has run.
        /// </summary>
        private IntDeviceParameter _rfPowerBars;
        /// <summary>
        /// Kept so UpdateFromMeterData can check for the 255 power level reading, which shows the
        /// bars as unknown.
        /// </summary>
        private IntSerialDeviceParameter _rfPowerLevelDevice;
        private IntSerialDeviceParameter _batteryBarsDevice;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        public AxientAudioInputChannelDriver([NotNull] Slot slot, int number, [NotNull] IHostsSerialConnection serialConnectionHost)
            : base(new AudioChannelDomainsBuilder(slot, number, 1, IoStyle.Input))
        {
            _serialConnectionHost = serialConnectionHost;
        }

        [NotNull]
        public static AxientAudioInputChannelDriver[] BuildRange([NotNull] Slot slot, ushort firstIONumber, ushort count, [NotNull] IHostsSerialConnection serialConnectionHost)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Numbers run from firstIONumber to firstIONumber + count - 1, so firstIONumber 1 with
            // count 4 gives channels 1 to 4; a count of 0 gives an empty array.
            var returnValue = Enumerable.Range(firstIONumber, count).Select(number => new AxientAudioInputChannelDriver(slot, number, serialConnectionHost)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");
            return returnValue;
        }

        [NotNull]
        public IHostsSerialConnection SerialConnectionHost => _serialConnectionHost;

        protected override string ParameterNamePrefix => "RenveliaWirelessStagebox.AudioInput.";

        public override SeverityTraceSource Trace => traceSource;

        public override void BuildParameters([NotNull] LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var list = new List<DeviceParameter>();

            _nameParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
            list.Add(_nameParameter);

            _labelParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
            list.Add(_labelParameter);
            // The label is read-only, while the name parameter stays writable.
            _labelParameter.UpdateReadOnly(this, true, true);

            // Each serial command is prefixed with the channel number, so channel 2 sends "2
            // AUDIO_GAIN"; gain is bounded to 0–60 dB.
            list.Add(new GainSerialDeviceParameter(this.BuildDeviceParameterContext("MicGain"), $"{Number} AUDIO_GAIN",
                new DecibelRange{LowerLimitDecibels = 0, UpperLimitDecibels = 60}, 18)
                {
                    Colour = LedColourType.AmberOrange1, IsSnapshottable = true
                });

            // Mute maps true and false onto the device's "on" and "off" values.
            list.Add(new BoolSerialDeviceParameter(this.BuildDeviceParameterContext("Mute"), $"{Number} AUDIO_MUTE", "on", "off")
                {
                    Colour = LedColourType.RgbGreen, IsSnapshottable = true
                });

            _rfPowerLevelDevice = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("RFPowerLevel"),
                $"{Number} TX_POWER_LEVEL");
            _rfPowerLevelDevice.UpdateReadOnly(this, true, true);
            list.Add(_rfPowerLevelDevice);

            // Kept only in the list, not in a field, because no other method here reads it.
            var batteryStatusDevice = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("BatteryStatus"),
                $"{Number} TX_BATT_CHARGE_PERCENT");
            batteryStatusDevice.UpdateReadOnly(this, true, true);
            list.Add(batteryStatusDevice);

            _rfPowerBars = new IntDeviceParameter(this.BuildDeviceParameterContext("RFPowerBars"), RfPower.IntegerSet, RfPower.Minimum);
            _rfPowerBars.UpdateReadOnly(this, true, true);
            // Left disabled until UpdateFromMeterData receives at least one usable RF reading.
            _rfPowerBars.IsEnabled = false;
            list.Add(_rfPowerBars);

            _batteryBarsDevice = new IntSerialDeviceParameter(this.BuildDeviceParameterContext("BatteryBars"),
                $"{Number} TX_BATT_BARS");
            _batteryBarsDevice.UpdateReadOnly(this, true, true);
            list.Add(_batteryBarsDevice);

            // Only entries implementing ISerialDeviceParameter are linked to the shared serial
            // host; the bar parameter built above from IntDeviceParameter is not a serial one.
            list.OfType<ISerialDeviceParameter>().ForEach(RegisterSerialConnectionHost);

            list.ConfigureStatePropagationPolicy();

            // Attaching comes before RefreshName and the base call, so both see the full parameter
            // set.
            AttachParameters(list.ToArray());
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        /// <summary>
        /// Requires BuildParameters to have run, since it writes to fields created there.
        /// </summary>
        public void UpdateFromMeterData([NotNull] Dictionary<string, string> meterData)
        {
            int? maxAFLevelBar = null;

            // Every key starting with "rfLeds" takes part, and only the largest reading is kept;
            // null values are skipped, and Int32.Parse throws on text that is not a number.
            foreach (string key in meterData.Keys.Where(x => x.StartsWith("rfLeds")))
            {
                string stringValue = meterData[key];
                if (stringValue != null)
                {
                    int metervalue = Int32.Parse(stringValue);
                    if (!maxAFLevelBar.HasValue || metervalue > maxAFLevelBar.Value)
                    {
                        maxAFLevelBar = metervalue;
                    }
                }
            }

            // With no matching key, or only null values, the bar parameter is left unchanged and
            // stays in its current enabled state.
            if (maxAFLevelBar.HasValue)
            {
                // Each bar threshold doubles, so readings 3 and 9 give a maximum of 9, which is at
                // least 8 but below 16, giving 4 bars; a maximum below 1, including negatives,
                // gives 0.
                int transformedBarValue = 0;

                if (maxAFLevelBar.Value >= 32)
                {
                    transformedBarValue = 6;
                }
                else if (maxAFLevelBar.Value >= 16)
                {
                    transformedBarValue = 5;
                }
                else if (maxAFLevelBar.Value >= 8)
                {
                    transformedBarValue = 4;
                }
                else if (maxAFLevelBar.Value >= 4)
                {
                    transformedBarValue = 3;
                }
                else if (maxAFLevelBar.Value >= 2)
                {
                    transformedBarValue = 2;
                }
                else if (maxAFLevelBar.Value >= 1)
                {
                    transformedBarValue = 1;
                }


                // A power level of 255 overrides the computed bars with RfPower.Unknown.
                _rfPowerBars.ProcessNativeValue(_rfPowerLevelDevice.FormattedValue == 255
                    ? RfPower.Unknown
                    : transformedBarValue);

                _rfPowerBars.IsEnabled = true;
            }
        }
       
        public override StringDeviceParameter NameParameter => _nameParameter;

        public override StringDeviceParameter LabelParameter => _labelParameter;

        private void RegisterSerialConnectionHost([NotNull] ISerialDeviceParameter d)
        {
            d.RegisterSerialConnectionHost( SerialConnectionHost);
        }
    }
}
