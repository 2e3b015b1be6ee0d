/*
 * Carries an Arguments value inside an EventArgs, so a standard .NET event handler can receive it,
 * read-only after construction.
 */
using System;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device
{
    internal sealed class ArgumentsEventArgs : EventArgs
    {
        private readonly Arguments arguments;

        public ArgumentsEventArgs(Arguments arguments)
        {
            this.arguments = arguments;
        }

        public Arguments Arguments
        {
            get { return this.arguments; }
        }
    }



}
