/*
 * Is exported as an ICommand, so the bootstrapper imports it and nests a "Runtime" level under
 * DANTE. That level contains the PROFile command supplied by ProfileCommand.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CmdInterp;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Satisfies dependencies")]
    internal sealed class RuntimeCmdAddin : ICommand
    {
        private readonly CmdLevel runtimeLevel;

        public RuntimeCmdAddin()
        {
            runtimeLevel = new CmdLevel("Runtime","Runtime commands");

            // The level is filled once, in the constructor, so AddToLevel only attaches the
            // finished level to its parent.
            runtimeLevel.AddCmd(new ProfileCommand().ListDomain);
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(runtimeLevel);
        }
    }
}
