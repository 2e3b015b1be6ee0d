/*
 * Admin-level assigner function named from the given name plus ".SelectedIndex", with a fixed
 * regular and index of 0; it only outputs, and its input handler discards every value.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{
    internal class SelectIndexFunction : AssignerFunction
    {
        public SelectIndexFunction(string name)
            : base(name + ".SelectedIndex", AssignerRegularity.Admin, 0, 0, DisplayAs.LedPulse, null, InputValidity.String, OutputValidity.Number, DisplayUnits.NoUnits)
        {
        }

        /// <summary>
        /// Write-only, and each assignment is sent to displays even when the value is unchanged.
        /// </summary>
        public int SelectedIndex
        {
            set
            {
                SendToDisplays(new IntValueEventArgs(value));
            }
        }

        protected override void Input(ValueEventArgs eventArgs)
        {
        }
    }
}
