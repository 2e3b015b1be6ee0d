/*
 * Links a tile's selected layer bank with the LayerManager and a per-tile swapper. The constructor
 * resolves the tile from the bay regular, creates a control for bank events, registers the swapper
 * for that tile and re-registers it on each swap. Bank events arriving as input are either
 * confirmed to the displays or passed on through the control, whose display changes are mirrored
 * back to the displays.
 */
using GraphicsAssigner;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class SelectedLayerBankFunction : AssignerFunction
    {
        private readonly int tileId;
        private readonly AutoEventAssignerControl myControl;
        private readonly LayerBankSettingSwapper layerBankSwapper;

        public SelectedLayerBankFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index, DisplayAs.Screen, null, InputValidity.InputOn, OutputValidity.OutputOn, DisplayUnits.Num, LedColourType.None, true)
        {
            int? maybeTileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(regular);
            if (!maybeTileId.HasValue)
            {
                // With no tile for this regular, construction stops here. myControl and
                // layerBankSwapper stay null and no swap handler is added, which is why Input uses
                // myControl?.
                return;
            }

            tileId = maybeTileId.Value;

            myControl = new AutoEventAssignerControl("SelectedLayerBankCtrl", AssignerRegularity.AllRegular, regular, 0);
            myControl.DisplayChanged += OnControlDisplayChanged;
            layerBankSwapper = new LayerBankSettingSwapper(regular);
            layerBankSwapper.RegisterAddin(tileId);

            Singleton<SwapManager>.Instance.OnSwapEvent += OnSwap;
        }

        private void OnSwap()
        {
            // After a swap the swapper is registered against whichever tile now maps to this
            // function's original tile.
            var swappedTileId = Singleton<SwapManager>.Instance.GetSwappedTileId(tileId);
            layerBankSwapper.RegisterAddin(swappedTileId);
        }

        private void OnControlDisplayChanged(object sender, ValueEventArgs e)
        {
            // Only LayerBankEventArgs from the control are mirrored. Other value types are
            // dropped.
            LayerBankEventArgs le = e as LayerBankEventArgs;
            if (le == null)
            {
                return;
            }

            SendToDisplays(le);
        }

        protected override void Input(ValueEventArgs e)
        {
            LayerBankEventArgs le = e as LayerBankEventArgs;
            if (le == null)
            {
                return;
            }

            // When the LayerManager accepts the layer id, the event is echoed straight to the
            // displays. Otherwise it goes out through the control, and any resulting display
            // change returns through OnControlDisplayChanged.
            if (Singleton<LayerManager>.Instance.EditBookmark(le.LayerId))
            {
                SendToDisplays(le);
            }
            else
            {
                myControl?.Send(le);
            }
        }
    }
}
