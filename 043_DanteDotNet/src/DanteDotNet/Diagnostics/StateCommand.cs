/*
 * Prints the domain handler's current state to the console when the user runs State, formatted by
 * the state value's own string conversion.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    sealed internal class StateCommand : Command
    {
        public StateCommand()
        {}

        public override Cmd Cmd
        {
            get 
            {
                return new Cmd( "State", "Show state of domain handler", ShowState);
            }
        }

        private void ShowState()
        {
            Console.WriteLine( "State is: {0}", DanteAPI.DomainHandler.State );
        }
    }
}
