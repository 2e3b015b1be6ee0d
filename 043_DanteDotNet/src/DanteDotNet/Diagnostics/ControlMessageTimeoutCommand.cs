/*
 * Defines the ControlMessageTimeout command, which reads or changes the control message timeout,
 * in milliseconds, held by DanteAPI.ConMonClient.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    sealed internal class ControlMessageTimeoutCommand : Command
    {
        public ControlMessageTimeoutCommand()
        { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "ControlMessageTimeout", "Set/show the control message timeout in msecs.", ArbitraryActionForArguments, new OptionalArgument( timeoutArgumentName, "The timeout to set in msecs." ) );
            }
        }

        /// <summary>
        /// Used both in the argument declaration and in the handler's lookups, so the declared and
        /// looked-up names match.
        /// </summary>
        const string timeoutArgumentName = "timeoutMs";

        private static void ArbitraryActionForArguments( UserArgumentValues values )
        {
            uint timeout_msec;

            // The && short-circuits, so parsing is tried only when timeoutMs was given; a value
            // that fails to parse as a uint leaves the timeout unchanged and the current value is
            // printed instead.
            if ( values.ArgumentIsPresent( timeoutArgumentName ) && values.GetUInt32ValueForArgument( timeoutArgumentName, out timeout_msec ) )
            {
                Console.WriteLine( string.Format( "Setting control message timeout to {0} msec", timeout_msec ) );
                DanteAPI.ConMonClient.ControlMessageTimeoutMs = timeout_msec;
            }
            else
            {
                Console.WriteLine( string.Format( "Control message timeout is {0} msec", DanteAPI.ConMonClient.ControlMessageTimeoutMs ) );
            }
        }
    }
}
