/*
 * Console command that reads a device name and a boolean and asks the device's clocking status
 * handler to turn sync external on or off. The device is resolved before the boolean is parsed,
 * and either failure ends the command silently at this level. The attempt is traced at information
 * level, and the request result is printed with an "Error" or "Success" label and its description.
 */
using System;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
	internal sealed class SetClockingStatusSyncExternalCommand : Command
	{
		private static readonly SeverityTraceSource addressMap = new SeverityTraceSource("SetClockingStatusSyncExternalCommand", SourceLevels.Information);
		private static readonly Argument userDataID = new MandatoryArgument("device name", "Exact name of the device whose clocking status sync external is to be changed.");
		private static readonly Argument optionsID = new MandatoryArgument("syncExt", "Sync External boolean state that the device is to switch to.");
		public override Cmd Cmd => new Cmd("SetClockingStatusSyncExternal",
		                                   "Sets the clocking status sync external on a specified device.",
		                                   ViewDrive,
		                                   userDataID,
		                                   optionsID);

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
			RoutingDevice userDataDevice = GetExistingDeviceFromArg(valuesDisposed);
			if(userDataDevice is null)
			{
				return;
			}

			// Parsing happens only after the device has been found, so an unknown device ends the
			// command before the boolean is checked.
			if(!valuesDisposed.GetBoolValueForArgument(optionsID.Name, out bool desiredState))
			{
				return;
			}

			addressMap.TraceInformation("Attempting to change the clocking status sync external of {0} to {1} via the command line.", userDataDevice, desiredState);
			// The request goes through the clocking status handler rather than the device itself.
			ClockStatusChangeRequestResult result = userDataDevice.ClockingStatusHandler.RequestClockingControlSetSyncExternal(desiredState);
			Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
		}
	}
}
