/*
 * Registers the PCHannels console command, whose handler prints all names of the ConMon
 * ChannelType enum on one line after a fixed label.
 */
using System;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ChannelTypesCommand : Command
    {
        public override CmdBase Cmd => new Cmd("PCHannels", "Print valid channel types",
            PrintChannelTypes);

        public static void PrintChannelTypes()
        {
            Console.WriteLine("ConMon channel types: " + Enum.GetNames(typeof (ChannelType)).AsString());
        }
    }
}
