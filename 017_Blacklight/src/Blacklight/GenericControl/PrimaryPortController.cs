/*
 * Controls a primary Blacklight port. It builds the MADI-on-Blacklight controller for the port's
 * MADI range and, on live-family options, attaches a bridge-mode clearer. InitControl finishes
 * base setup, optionally installs the port-mode functions, and tells the driver initialization is
 * complete. It then creates the detected and configured device type functions and keeps MADI
 * status reporting in step with the detected device type, applying it once immediately and again
 * on each change.
 */
using System;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.UtilsLib;
using PRIRORA.BulkIO;

namespace Blacklight.GenericControl
{
    internal sealed class PrimaryPortController : BlacklightPortControllerBase
    {
        public PrimaryPortController(PrimaryBlacklightPortDriver blacklightPortDriver, DeviceManager deviceManager)
            : base(blacklightPortDriver)
        {
            PriroraAssert.Assert(blacklightPortDriver != null, "primaryBlacklightPortDriver is null");
            PriroraAssert.Assert(deviceManager != null, "bulkIODeviceManager is null");

            _madiOnBlacklightController = new MadiOnBlacklightController(blacklightPortDriver.MadiOnBlacklight, deviceManager);

            if (Options.Options.IsLiveFamily)
            {
                // The clearer is not stored; its subscription to the driver's configured-type
                // event is what keeps it working.
                new BridgeModeMadiDeviceClearer(blacklightPortDriver, deviceManager, _madiOnBlacklightController);
            }
        }

        public MadiOnBlacklightController MadiOnBlacklightController
        {
            get
            {
                PriroraAssert.Assert(_madiOnBlacklightController != null, "m_madiOnBlacklightController is null");
                return _madiOnBlacklightController;
            }
        }

        public override void InitControl()
        {
            base.InitControl();
            var primaryBlacklightPortDriver = (PrimaryBlacklightPortDriver)SaveAddin;

            if (Options.Options.SupportsBlacklightPortModes)
            {
                // Port-mode functions are built only when the options support port modes;
                // otherwise the driver gets no modes provider.
                primaryBlacklightPortDriver.SetBlacklightPortModesProvider(new BlacklightPortFunctionsBuilder(FunctionIdBuilder, primaryBlacklightPortDriver));
            }

            //This must be done last because classes that need to know when drivers are ready
            //have just hooked up their events.
            SaveAddin.HandleInitControlComplete();

            new DetectedDeviceTypeFunction(FunctionIdBuilder.BuildFunctionId("BlacklightDeviceType"), primaryBlacklightPortDriver);
            new ConfiguredDeviceTypeFunction(FunctionIdBuilder.BuildFunctionId("ConfiguredBlacklightDeviceType"), primaryBlacklightPortDriver);

            primaryBlacklightPortDriver.DetectedDeviceTypeChanged += OnDetectedDeviceTypeChanged;
            // Applies the current detected type now, so MADI reporting is correct before the first
            // change event.
            SetMadiPortsState();
        }

        private void OnDetectedDeviceTypeChanged(object sender, EventArgs e)
        {
            SetMadiPortsState();
        }

        private void SetMadiPortsState()
        {
            var primaryBlacklightPortDriver = (PrimaryBlacklightPortDriver)SaveAddin;
            _madiOnBlacklightController.ApplyDeviceType(primaryBlacklightPortDriver.DetectedDeviceType);
        }

        private readonly MadiOnBlacklightController _madiOnBlacklightController;
    }
}
