/*
 * Console command that prints the name of every operation held in OperationContainer, and is made
 * available through a MEF export of Command.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace WelveZo.Diagnostics
{
    [Export(typeof(PRIRORA.WelveZo.Diagnostics.Command))]
    internal class ListOperationsCommand : PRIRORA.WelveZo.Diagnostics.Command
    {
        public ListOperationsCommand() : base()
        {
        }

        public override CmdBase BuildCmd => new Cmd("OPerations", "Print supported PRIRORA vendor operations",
            new CmdDelegate(PrintOperations));

        private void PrintOperations()
        {
            // Every occurrence of "Operation" is removed from each type name, so a type called
            // PingOperation is listed as Ping.
            Console.WriteLine("PRIRORA vendor message operations:\n" + OperationContainer.Instance.Select(operation => operation.GetType().Name.Replace("Operation", string.Empty)).AsString());
        }
    }
}
