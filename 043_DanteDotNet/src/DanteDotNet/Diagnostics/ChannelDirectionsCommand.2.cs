/*
 * Registers the PDIRections console command, whose handler prints every name defined in the ConMon
 * ChannelDirection enum on one line after a fixed label.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ChannelDirectionsCommand : Command
    {
        public override CmdBase Cmd => new Cmd("PDIRections", "Print valid channel directions",
            PrintChannelDirections);

        public static void PrintChannelDirections()
        {
            Console.WriteLine("ConMon channel directions: " +
                              Enum.GetNames(typeof (ChannelDirection)).AsString());
        }
    }
}
