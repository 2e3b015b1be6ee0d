/*
 * Bridges layer push requests and the LayerManager. Text input is treated as a layer name and
 * handed to the manager. The manager in turn calls CheckStore, which sends the layer's name, its
 * index and its regulars to the displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace GraphicsAssigner
{
    internal class LayerPushFunction : AssignerFunction
    {
        public LayerPushFunction(LayerManager layerManager)
            : base("LayerPush", AssignerRegularity.LayerPush, 0, 0, DisplayAs.Screen, null, InputValidity.InputOn, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
            this.layerManager = layerManager;
        }

        protected override void Input(ValueEventArgs e)
        {
            TextValueEventArgs te = e as TextValueEventArgs;
            if (te != null)
            {
                // Input that is not TextValueEventArgs is silently ignored.
                this.layerManager.CheckStore(te.TxtValue);
            }
        }

        public void CheckStore(string layerName, HeterogeneousLayer layer)
        {
            // The index returned by AttachPlugin is sent with the layer name and the layer's
            // regulars, so displays receive the position and the content in one event.
            int index = this.layerManager.AttachPlugin(layerName);
            this.SendToDisplays(new TileLayerEventArgs(layerName, index, layer.Regulars));
        }

        private readonly LayerManager layerManager;
    }
}
