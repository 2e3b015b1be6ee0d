/*
 * Abstract base for Dante HC commands; reading Cmd through ICommand throws NotSupportedException.
 */
using System;
using PRIRORA.DanteHC.Bridge.Diagnostics;
using PRIRORA.CmdInterp;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Dante HC custom generic command.
    /// </summary>
    internal abstract class DanteHcCommandBase : ICommand
    {
        /// <summary>
        /// Protected, so only derived commands can be created.
        /// </summary>
        protected DanteHcCommandBase()
        {
        }

        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
