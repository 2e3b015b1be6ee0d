/*
 * Registers a SetVerboseFilter command that echoes a partial device name to the console and then
 * passes it to DanteFacade.Routing.Device.SetVerboseTraceFilter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OutlineProviderPluginEventArgs : Command
    {
        public OutlineProviderPluginEventArgs()
        {
        }

        private static readonly Argument nameFilterArg = new OptionalArgument
            (
            "name",
            "Partial name filter.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd
                    (
                    "SetVerboseFilter",
                    "Sets the trace source to verbose for devices whose names partially match the supplied string.",
                    Execute,
                    nameFilterArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // The name argument is optional, but without it the command does nothing and prints
            // nothing; the filter is left as it was.
            if (args.GetValueForArgument(nameFilterArg.Name, out string nameFilter))
            {
                System.Console.WriteLine("Setting routing device trace filter to : {0}.", nameFilter);
                DanteFacade.Routing.Device.SetVerboseTraceFilter(nameFilter);
            }
        }
    }
}
