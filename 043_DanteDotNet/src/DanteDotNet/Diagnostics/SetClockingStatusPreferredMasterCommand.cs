/*
 * Console command that reads a device name and a boolean from the command line and asks that
 * device's clocking status handler to set or clear preferred master. The device is looked up first
 * and the boolean parsed second; if either step fails, the command returns without sending a
 * request. The attempt is traced at information level. The result is printed as "Error" or
 * "Success" followed by its description.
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
	/// <summary>
	/// Console command that asks a device to become or stop being the preferred clock master.
	/// </summary>
	internal sealed class SetClockingStatusPreferredMasterCommand : Command
	{
		/// <summary>
		/// A single trace source, named after the class, is shared by all instances of the command.
		/// </summary>
		private static readonly SeverityTraceSource addressMap = new SeverityTraceSource("SetClockingStatusPreferredMasterCommand", SourceLevels.Information);
		private static readonly Argument userDataID = new MandatoryArgument("device name", "Exact name of the device whose clocking status preferred master is to be changed.");
		private static readonly Argument optionsID = new MandatoryArgument("preferredMaster", "Preferred Master boolean state that the device is to switch to.");
		public override Cmd Cmd => new Cmd("SetClockingStatusPreferredMaster",
		                                   "Sets the clocking status preferred master on a specified device.",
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

			// The second mandatory argument must parse as a boolean; otherwise the command stops
			// before any trace or request.
			if(!valuesDisposed.GetBoolValueForArgument(optionsID.Name, out bool desiredState))
			{
				return;
			}

			addressMap.TraceInformation("Attempting to change the clocking status preferred master of {0} to {1} via the command line.", userDataDevice, desiredState);
			ClockStatusChangeRequestResult result = userDataDevice.ClockingStatusHandler.RequestClockingControlSetPreferredMaster(desiredState);
			// The Error/Success label comes from the result itself, so a request the device
			// refuses still reaches this line.
			Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
		}
	}
}
