/*
 * Output-only LED function for one bay, addressed by the bay number as its regular. Input is
 * switched off and any value that arrives is ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class LayerCueFunction : AssignerFunction
    {
        public LayerCueFunction(int bayNumber)
            : base("LayerCue", AssignerRegularity.AllRegular, bayNumber, 0, DisplayAs.Led, null, InputValidity.InputOff, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
