/*
 * Console command that reads a device name and a sample rate in Hz and asks that device's sample
 * rate handler to switch to the new rate. The device is resolved before the rate is parsed; if
 * either step fails, the command returns without a request. The attempt is traced at information
 * level, and the result is printed with an "Error" or "Success" label and its description.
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
	internal sealed class SetDeviceSampleRateCommand : Command
	{
		private static readonly SeverityTraceSource addressMap = new SeverityTraceSource("SetDeviceSampleRateCommand", SourceLevels.Information);
		private static readonly Argument userDataID = new MandatoryArgument("device name", "Exact name of the device whose sample rate is to be changed.");
		private static readonly Argument firstFilter = new MandatoryArgument("rate", "Sample rate, in Hz, that the device is to switch to.");
		public override Cmd Cmd => new Cmd("SETSAMPLERATE",
		                                   "Sets the sample rate on a specified device.",
		                                   ViewDrive,
		                                   userDataID,
		                                   firstFilter);

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
			RoutingDevice userDataDevice = GetExistingDeviceFromArg(valuesDisposed);
			if(userDataDevice is null)
			{
				return;
			}

			// The rate is read as an unsigned 32-bit value, for example 48000, and is passed on
			// unchanged with no check against any list of rates here.
			if(!valuesDisposed.GetUInt32ValueForArgument(firstFilter.Name, out uint desiredRate))
			{
				return;
			}

			addressMap.TraceInformation("Attempting to change the sample rate of {0} to {1} via the command line.", userDataDevice, desiredRate);
			// Whether the rate is accepted is decided by the handler's result, which the next line
			// reports.
			SampleRateChangeRequestResult result = userDataDevice.SampleRateHandler.RequestSetSampleRate(desiredRate);
			Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
		}
	}
}
