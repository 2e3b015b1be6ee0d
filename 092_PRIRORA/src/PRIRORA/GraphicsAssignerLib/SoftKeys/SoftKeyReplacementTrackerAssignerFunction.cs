/*
 * Admin-level assigner function for one soft key group slot, named from the group plus
 * "_SoftKeysReplacementUpdate" with a regular of 0 and the slot as index; its input handler
 * discards every value.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.SoftKeys
{
    public class SoftKeyReplacementTrackerAssignerFunction : AssignerFunction
    {
        public SoftKeyReplacementTrackerAssignerFunction(SoftKeyGroupId groupId, int index)
            : base(groupId + "_SoftKeysReplacementUpdate", AssignerRegularity.Admin, 0, index, DisplayAs.SoftKeyReplacementTrackerAssignerFunction, null, InputValidity.String, OutputValidity.Number, DisplayUnits.NoUnits)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
