/*
 * Registers a DisplaySTats command that asks DanteAPI.Devices to display its request statistics;
 * when no Devices object exists, the command prints nothing and returns.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ImageResolverPluginEventArgs : Command
    {
        public ImageResolverPluginEventArgs()
        {
        }

        public override Cmd Cmd
        {
            get
            {
                return new Cmd
                    (
                    "DisplaySTats",
                    "Display Routing.Devices DAPI request stats", Execute);
            }
        }

        private static void Execute(UserArgumentValues args)
        {
            if (DanteAPI.DevicesExists)
            {
                DanteAPI.Devices.DisplayStats();
            }
        }
    }
}
