/*
 * Base for commands that cannot be built, because reading BuildCmd always throws
 * NotSupportedException.
 */
using System;

namespace WelveZo.Diagnostics
{
    internal abstract class UnsupportedCommand : PRIRORA.WelveZo.Diagnostics.Command
    {
        protected UnsupportedCommand() { }
        public override PRIRORA.CmdInterp.CmdBase BuildCmd => throw new NotSupportedException();
    }
}
