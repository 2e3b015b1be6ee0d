/*
 * Output-only function that wraps a list of layer metadata in one event and sends it to its
 * displays. It has no display type of its own, and input is switched off and ignored.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    public class LayerMetadataFunction : AssignerFunction
    {
        public LayerMetadataFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.None, null, InputValidity.InputOff, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
        }

        public void SendMetadata(List<LayerMetadata> metadata)
        {
            SendToDisplays(new LayerMetadataValueEventArgs(metadata));
        }

        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
