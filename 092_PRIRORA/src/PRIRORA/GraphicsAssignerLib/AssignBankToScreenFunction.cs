/*
 * Forwards a layer position to the displays for one channel view. The function is addressed with
 * the channel view number as its index under AllLayers.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class AssignBankToScreenFunction : AssignerFunction
    {
        public int ChannelViewNumber
        {
            get { return this.channelViewNumber; }
        }

        public AssignBankToScreenFunction(int channelViewNumber)
            : base("AssignBankToScreen", AssignerRegularity.AllLayers, 0, channelViewNumber, DisplayAs.Undefined, null, InputValidity.InputOn, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
            this.channelViewNumber = channelViewNumber;
        }

        protected override void Input(ValueEventArgs e)
        {
            LayerPositionValueEventArgs l = e as LayerPositionValueEventArgs;
            if (l != null)
            {
                // Builds a new event from the name and index rather than passing on the received
                // object. Any other event type is dropped.
                SendToDisplays(new LayerPositionValueEventArgs(l.LayerName, l.LayerIndex));
            }
        }

        private readonly int channelViewNumber;
    }
}
