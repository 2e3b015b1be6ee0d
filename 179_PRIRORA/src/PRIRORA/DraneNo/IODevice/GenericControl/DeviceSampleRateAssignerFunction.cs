/*
 * Exposes a Dante device's audio sample rate as an assigner function. It displays the current
 * rate, offers the device's supported rates as the valid choices, and turns user input into a
 * sample-rate change request. Assigning DeviceDriver moves the online and sample-rate event
 * handlers to the new driver, then re-prepares the choice list, recomputes input and output
 * validity and redisplays the rate. Output is valid while a driver that reports a rate is
 * attached, and input is valid only while that driver is online. When the device is offline, input
 * goes to the driver through ForceOfflineSampleRate instead of being requested over the network.
 */
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.ConMon;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    public class DeviceSampleRateAssignerFunction : AssignerFunction, IDeviceControlComponent
    {
        static readonly SeverityTraceSource Trace = new SeverityTraceSource("DeviceSampleRateAssignerFunction", SourceLevels.Information);

        /// <summary>
        /// Initial value shown before any driver supplies a rate.
        /// </summary>
        static readonly EnumValueEventArgs<SampleRate> DefaultValue = new EnumValueEventArgs<SampleRate>(SampleRate.NONE);

        /// <summary>
        /// Holds only Dante drivers. Any other DeviceDriverBase passed to the setter is stored as
        /// null.
        /// </summary>
        DanteDeviceDriver deviceDriver;

        public DeviceSampleRateAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.None, DefaultValue, InputValidity.InputOutputAvailable, OutputValidity.InputOutputAvailable, DisplayUnits.NoUnits, LedColourType.Mono, true)
        {
            PriroraAssert.Assert(functionId != null);
        }

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                if (value == deviceDriver) return;

                var oldDeviceDriver = deviceDriver;
                // The old driver is still unsubscribed in HandleDeviceChanged even when the new
                // value is cast to null.
                deviceDriver = value as DanteDeviceDriver;
                HandleDeviceChanged(oldDeviceDriver);
            }
        }

        protected DanteDeviceDriver DanteDeviceDriver { get { return deviceDriver; } }

        protected bool CanGenerateOutput { get { return DeviceDriver == null ? false : GetCurrentSampleRate() != null; } }
        protected bool CanAcceptInput { get { return DeviceDriver != null && DeviceDriver.IsOnline; } }

        protected void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // Handlers are detached before new ones are attached, so events from a driver that is
            // no longer assigned cannot change this function's validity or display.
            if (oldDeviceDriver != null)
            {
                oldDeviceDriver.IsOnlineChanged -= OnIsOnlineChanged;
                oldDeviceDriver.AudioSampleRateChanged -= OnAudioSampleRateChanged;
            }

            var newDeviceDriver = DanteDeviceDriver;

            if (newDeviceDriver != null)
            {
                newDeviceDriver.AudioSampleRateChanged += OnAudioSampleRateChanged;
                newDeviceDriver.IsOnlineChanged += OnIsOnlineChanged;
            }

            // These three steps run after resubscribing, so they all read the newly assigned
            // driver.
            PrepareAgain();
            UpdateValidity();
            RefreshDisplays();
        }

        protected override void Input(ValueEventArgs e)
        {
            var sampleRateArgs = e as EnumValueEventArgs<SampleRate>;
            // Values of any other type are ignored without a change or a message.
            if (sampleRateArgs == null) return;

            if (!DanteDeviceDriver.IsOnline)
            {
                // Offline, the value goes to the driver and the method returns without contacting
                // the routing device and without a reboot warning.
                DanteDeviceDriver.ForceOfflineSampleRate(sampleRateArgs.EnumValue);
                return;
            }

            var sampleRateHandler = DanteDeviceDriver?.DanteRoutingDeviceHost?.RoutingDevice?.SampleRateHandler;
            // If the routing device or its sample-rate handler is not available, the input is
            // dropped without a message.
            if (sampleRateHandler != null)
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "Changing device driver's sample rate from {0} to {1}",
                    DanteDeviceDriver.AudioSampleRate, sampleRateArgs.EnumValue);
                // The enum value is converted to its numeric rate by SampleRateHelper.Rate and
                // cast to uint for the request.
                var result
                    = sampleRateHandler.RequestSetSampleRate((uint)SampleRateHelper.Rate((sampleRateArgs.EnumValue)));

                // In reboot mode a successful request is accepted but takes effect only after a
                // reboot, so the user is warned.
                if (result == SampleRateChangeRequestResult.Ok
                    && sampleRateHandler.LatestStatus.Mode == DeviceSampleRateMode.Reboot)
                {
                    StatusBar.SendMessage(new WarningMsgEventArgs(
                        "This device must be rebooted from Dante Controller for the changes to take effect."));
                }
            }
        }

        void UpdateValidity()
        {
            // Output and input validity are set independently. For example, an attached but
            // offline driver gives available output and no input present.
            if (CanGenerateOutput)
                SetOutputValidity(OutputValidity.InputOutputAvailable);
            else
                SetOutputValidity(OutputValidity.NoInputOutputPresent);

            if (CanAcceptInput)
                SetInputValidity(InputValidity.InputOutputAvailable);
            else
                SetInputValidity(InputValidity.NoInputOutputPresent);
        }

        protected void RefreshDisplays()
        {
            var sampleRate = GetCurrentSampleRate();
            // With no driver there is no rate, so nothing is sent and the last display stays as it
            // was.
            if (sampleRate != null)
            {
                SendToDisplays(new EnumValueEventArgs<SampleRate>(sampleRate.Value));
            }
        }

        protected override void CollatePrepareData()
        {
            // PrepareData is created on the first collation and reused afterwards. Only its list
            // of valid entries is replaced on each call.
            if (PrepareData == null)
                PrepareData = new EnumPrepareEventArgs<SampleRate>();

            var prepareData = PrepareData as EnumPrepareEventArgs<SampleRate>;
            PriroraAssert.Assert(prepareData != null);

            prepareData.ValidEnumEntries = ExtractSupportedSampleRatesFromDeviceDriver();

            base.CollatePrepareData();
        }

        System.Nullable<SampleRate> GetCurrentSampleRate()
        {
            if (DanteDeviceDriver == null) return null;

            return DanteDeviceDriver.AudioSampleRate;
        }

        public SampleRate[] ExtractSupportedSampleRatesFromDeviceDriver()
        {
            // Returns null with no driver. Without a handler status it falls back to a single
            // entry, the current rate. Otherwise it uses the handler's reported rates.
            if (DanteDeviceDriver == null) return null;

            var sampleRateHandler = DanteDeviceDriver.DanteRoutingDeviceHost?.RoutingDevice?.SampleRateHandler;
            if (sampleRateHandler?.LatestStatus == null) return new[] { DanteDeviceDriver.AudioSampleRate };

            // Reported rates that ConvertToSampleRate cannot map are dropped. For example, if
            // three rates are reported and one is unrecognised, the array has two entries.
            return sampleRateHandler.LatestStatus.AvailableRates
                .Select(rate => SampleRateHelper.ConvertToSampleRate(rate))
                .Where(sampleRate => sampleRate.HasValue)
                .Select(sampleRate => sampleRate.Value).ToArray();
        }

        void OnIsOnlineChanged(object sender, System.EventArgs e)
        {
            // A change in online state only affects validity. The displayed rate is left alone.
            UpdateValidity();
        }

        void OnAudioSampleRateChanged(object sender, System.EventArgs e)
        {
            // A change in sample rate only redisplays. Validity is not recomputed here.
            RefreshDisplays();
        }

        public class Factory : IBuildsDeviceControlComponent
        {
            public Factory()
            {
            }

            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                // Each built function is identified by the name "DeviceSampleRate" together with
                // the given regularity and index.
                return new DeviceSampleRateAssignerFunction(new FunctionId("DeviceSampleRate", regularity, index));
            }
        }
    }
}
