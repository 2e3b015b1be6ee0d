/*
 * Turns text written to an assigner function into a number event, which NumberReceived raises
 * together with the function's regular and the source captured at construction.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DanteHC.Bridge.Functions;
using PRIRORA.NetworkTypes;

namespace DanteHC.Bridge
{
    internal class DanteHcNumberAssignerFunction : AssignerFunction
    {
        private readonly DriveListPluginEventArgs source;

        public DanteHcNumberAssignerFunction(FunctionId id, DriveListPluginEventArgs source)
            : base(id, DisplayAs.ASCII, null, InputValidity.RegularAndGlobalScope,
                OutputValidity.RegularAndGlobalScope, DisplayUnits.None)
        {
            this.source = source;
        }

        public event EventHandler<OutlineStreamPluginEventArgs> NumberReceived;

        protected override void Input(ValueEventArgs e)
        {
            var textValueArgs = e as TextValueEventArgs;
            ushort num;
            // Non-text input, and text that is not a whole number from 0 to 65535 (such as "-1" or
            // "70000"), is ignored with no event.
            if (textValueArgs != null && ushort.TryParse(textValueArgs.TxtValue, out num))
            {
                // With no subscriber the parsed number is simply discarded.
                NumberReceived?.Invoke(this, new OutlineStreamPluginEventArgs(Regular, num, source));
            }
        }
    }
}
