using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Read-only bool assigner function for sending values.
    /// </summary>
    internal class DisplayOnlyBoolAssignerFunction : ReadonlyBoolAssignerFunction
    {
        /// <summary>
        /// Passes the name, regularity and both indices straight to the base function.
        /// </summary>
        public DisplayOnlyBoolAssignerFunction(string baseName, AssignerRegularity regularity, int primary, int secondary)
            : base(baseName, regularity, primary, secondary)
        {
        }

        /// <summary>
        /// Callback from assigner. Not handled for this control.
        /// </summary>
        /// <param name="e"> The event arguments. </param>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
