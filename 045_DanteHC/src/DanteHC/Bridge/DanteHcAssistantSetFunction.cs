using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace DanteHC.Bridge
{
    /// <summary>
    /// DanteHC Assistant set.
    /// </summary>
    class DanteHcAssistantSetFunction : AssignerFunction
    {
        /// <summary>
        /// Notify the listener of a numeric value entered as text.
        /// </summary>
        public event EventHandler<VtlCountEntry> ValueEntered;

        /// <summary>
        /// Passed with every entered value so the listener can tell which side was set.
        /// </summary>
        readonly AssistantSetTarget target;

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public DanteHcAssistantSetFunction(FunctionId functionId, AssistantSetTarget target)
            : base(functionId, DisplayAs.ViaRegularity, null, InputValidity.ViaRegularity, OutputValidity.Regularity)
        {
            this.target = target;
        }

        protected override void Input(ValueEventArgs e)
        {
            // Anything other than text input is ignored.
            TextValueEventArgs f = e as TextValueEventArgs; // Expecting Text.
            if (f != null)
            {
                ushort g;

                // Text that is not a whole number from 0 to 65535 is dropped silently and raises
                // no event.
                if (ushort.TryParse(f.TxtValue, out g))
                {
                    ValueEntered?.Invoke(this, new VtlCountEntry(Regular, g, target));
                }
            }
        }
    }
}
