/*
 * Defines the PCHannels console command, which prints every ChannelType enum name after a label;
 * Command.ExtractChannelType also calls OpenAction directly, so a rejected channel argument is
 * followed by the valid list.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ChannelTypesCommand : Command
    {
        public const string nodeCollection = "PCHannels";

        public ChannelTypesCommand()
        { }

        public override CmdBase Cmd
        {
            get { return new Cmd( nodeCollection, "Print valid channel types", OpenAction); }
        }

        public static void OpenAction()
        {
            Console.WriteLine( "ConMon channel types: " + Enum.GetNames( typeof( DanteFacade.ConMon.ChannelType ) ).AsString( false, true, " " ) );
        }
    }
}
