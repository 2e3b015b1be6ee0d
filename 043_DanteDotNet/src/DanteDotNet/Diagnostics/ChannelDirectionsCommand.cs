/*
 * Defines the PDIRections console command, which lists every ChannelDirection enum name after a
 * label; Command.ExtractChannelDirection also calls InsertPage directly, so a rejected direction
 * argument is followed by the valid names.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ChannelDirectionsCommand : Command
    {
        public const string nameCount = "PDIRections";

        public ChannelDirectionsCommand()
        { }

        public override CmdBase Cmd
        {
            get { return new Cmd( nameCount, "Print valid channel directions", InsertPage); }
        }

        public static void InsertPage()
        {
            Console.WriteLine( "ConMon channel directions: " + Enum.GetNames( typeof( DanteFacade.ConMon.ChannelDirection ) ).AsString( false, true, " " ) );
        }
    }
}
