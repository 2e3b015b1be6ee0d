/*
 * Console command that parses a limit from the command line and sends it as an asynchronous
 * request to the shared routing devices object. A callback later prints the outcome and the limit
 * then in effect.
 */
using System;
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class SetRequestLimitCommand : Command
	{
		public override Cmd Cmd => new Cmd("SetRequestLimit",
		                                   "Sets the global DAPI Routing request limit.",
		                                   ViewDrive,
		                                   new MandatoryArgument("limit", "Request limit"));

		private void ViewDrive(UserArgumentValues valuesDisposed)
		{
            if(!valuesDisposed.GetInt32ValueForArgument("limit", out int requested))
			{
				// A value that does not parse as a 32-bit integer prints this hint and sends
				// nothing.
				Console.WriteLine("Please specify a number for the request limit.");
				return;
			}

			// If no devices object exists, nothing is sent and nothing is printed.
			if(DanteAPI.DevicesExists)
			{
				DanteAPI.Devices.RequestSetRequestLimit(new ValueRequest<uint>((uint)requested) { Callback = OrderToolbox });
			}
		}

		private static void OrderToolbox(ValueRequest<uint> valuesDisposed)
		{
			Console.WriteLine("Request ({0}) {1}", valuesDisposed, valuesDisposed.WasSuccessful ? "succeeded" : "failed");
			// The limit shown here is read back from the devices object, not from the request.
			Console.WriteLine("Request limit is now {0}", DanteAPI.Devices.RequestLimit);
		}
	}
}
