/*
 * Lets a GUI send a bank-to-screen request for one channel view. The constructor creates a
 * GUI-regularity control and assigns it by name to "AssignBankToScreen" at the same AllLayers, 0,
 * channelViewNumber address that AssignBankToScreenFunction uses. Each input is passed through
 * that control and then reported to the LayerManager.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class AssignGuiBankToScreen : AssignerFunction
    {
        public AssignGuiBankToScreen(int channelViewNumber, LayerManager layerManager)
            : base("AssignGuiBankToScreen", AssignerRegularity.AllLayers, 0, channelViewNumber, DisplayAs.Screen, null, InputValidity.InputOn, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
            this.channelViewNumber = channelViewNumber;
            this.layerManager = layerManager;
            this.control = new AutoEventAssignerControl("AssignGuiBankToScreenControl", AssignerRegularity.Gui, 0, channelViewNumber);
            AssignerLib.Assigner.TheAssigner.AssignByName(this.control, "AssignBankToScreen", AssignerRegularity.AllLayers, 0, channelViewNumber, AssignerFunctionLocation.DirectlyAssigned);
        }

        protected override void Input(ValueEventArgs e)
        {
            this.control.Send(e);
            // Runs after the control has forwarded the event, passing -1 as the second argument.
            this.layerManager.TileCalledToChannelView(this.channelViewNumber, -1);
        }

        private readonly int channelViewNumber;

        private readonly LayerManager layerManager;

        private readonly AutoEventAssignerControl control;
    }
}
