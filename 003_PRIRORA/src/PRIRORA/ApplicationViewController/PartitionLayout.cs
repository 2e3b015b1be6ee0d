/*
 * A never-displayed assigner function that starts with valid input and output and discards every
 * input through its empty Input override.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.AssignerLib;

namespace PRIRORA.ApplicationViewController
{
    internal class PartitionLayout : AssignerFunction
    {
        public PartitionLayout(string longLabel, AssignerRegularity regularity, int index, int zone)
            : base(
                longLabel, regularity, index, zone, DisplayAs.NotDisplayed, null, InputValidity.Valid,
                OutputValidity.Valid, DisplayUnits.None)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
