/*
 * Console command that hands a partial device-name string to the routing Device type as its
 * verbose trace filter, printing the filter first.
 */
using System;
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class SetVerboseFilterCommand : Command
	{

		private static readonly Argument idCache = new OptionalArgument("name", "Partial name filter.");
		public override Cmd Cmd => new Cmd("SetVerboseFilter",
                                           "Sets the trace source to verbose for devices whose names partially match the supplied string.",
                                           CheckEmulator,
                                           idCache);

		private void CheckEmulator(UserArgumentValues valuesDisposed)
		{
            // The name argument is optional; when it is omitted, the command makes no call and
            // prints nothing.
            if(valuesDisposed.GetValueForArgument(idCache.Name, out string deviceFilter))
			{
                Console.WriteLine("Setting routing device trace filter to : {0}.", deviceFilter);
                Device.SetVerboseTraceFilter(deviceFilter);
			}
		}
    }
}
