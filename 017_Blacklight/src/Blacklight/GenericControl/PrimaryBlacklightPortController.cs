/*
 * Controller for a primary blacklight port. It adds MADI control to the base port functions. When
 * bridge devices are supported, it also adds bridge-mode device clearing and a port-mode functions
 * provider. InitControl first runs the base setup and installs the provider. It then tells the
 * driver that control initialisation is complete. Last, it creates the detected and configured
 * device-type functions and keeps the MADI controller in step with the detected device type.
 */
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal sealed class PrimaryBlacklightPortController : BlacklightPortController
	{
		private readonly MadiOnBlacklightController madiOnBlacklightController;

		public PrimaryBlacklightPortController(PrimaryBlacklightPortDriver blacklightPortDriver, DeviceManager deviceManager)
			: base(blacklightPortDriver)
		{
			PriroraAssert.Assert(blacklightPortDriver != null);
			PriroraAssert.Assert(deviceManager != null);
			// Built in the constructor, so MadiController is usable before InitControl. The same
			// instance is passed to the bridge clearer.
			madiOnBlacklightController = new MadiOnBlacklightController(blacklightPortDriver.MadiOnBlacklight, deviceManager);
			if (Options.Options.SupportsBridgeDevices)
				new BridgeModeDeviceClearer(blacklightPortDriver, deviceManager, madiOnBlacklightController);
		}

		public MadiOnBlacklightController MadiController
		{
			get
			{
				PriroraAssert.Assert(madiOnBlacklightController != null);
				return madiOnBlacklightController;
			}
		}

		public override void InitControl()
		{
			base.InitControl();
			var primaryBlacklightPortDriver = (PrimaryBlacklightPortDriver) Driver;
			if (Options.Options.SupportsBridgeDevices)
			{
				// The provider is set before HandleInitControlComplete is called on the driver.
				primaryBlacklightPortDriver.SetBlacklightPortModesProvider(
					new BlacklightPortFunctionsBuilder(FunctionIdBuilder, primaryBlacklightPortDriver));
			}

			Driver.HandleInitControlComplete();
			new DetectedBlacklightDeviceTypeFunction(FunctionIdBuilder.BuildFunctionId("BlacklightDeviceType"), primaryBlacklightPortDriver);
			new ConfiguredBlacklightDeviceTypeFunction(FunctionIdBuilder.BuildFunctionId("ConfiguredBlacklightDeviceType"),
				primaryBlacklightPortDriver);
			primaryBlacklightPortDriver.DetectedDeviceTypeChanged += OnDetectedDeviceTypeChanged;
			// Applied once now because the subscription above only covers later changes.
			ApplyDetectedDeviceType();
		}

		private void OnDetectedDeviceTypeChanged(object sender, System.EventArgs e)
		{
			ApplyDetectedDeviceType();
		}

		private void ApplyDetectedDeviceType()
		{
			madiOnBlacklightController.ApplyDeviceType(((PrimaryBlacklightPortDriver) Driver).DetectedDeviceType);
		}
	}
}
