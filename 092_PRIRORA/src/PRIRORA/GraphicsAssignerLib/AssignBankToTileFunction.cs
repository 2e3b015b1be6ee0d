/*
 * Output-only function for one bay, addressed by the bay number as its regular. Input is switched
 * off and any value that arrives is ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class AssignBankToTileFunction : AssignerFunction
    {
        public AssignBankToTileFunction(int bayNumber)
            : base("AssignBankToTile", AssignerRegularity.AllRegular, bayNumber, 0, DisplayAs.Undefined, null, InputValidity.InputOff, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
