/*
 * Watches which tile has been called to screen in place of this tile and, once one has, binds a
 * spill-info control to that target tile so its layer position events can make this tile's layer
 * spill. The constructor creates one control per tile index and binds each to that tile's
 * TileIdCalledToScreen function. Each value change records index to tile id under a lock, then
 * UpdateSpillTarget searches for an entry naming this tile's id and rebinds the spill-info
 * control. Spill events are ignored until DeployAddin supplies the layer and its name.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

#endregion

namespace GraphicsAssigner
{
    internal class TileSpillHandler
    {
        private readonly int tileId;
        private readonly AssignerControl spillInfoCtrl;
        private IAssignerLayer layer = null;
        private string layerName = null;
        /// <summary>
        /// Maps each reporting tile index (the sender control's Index) to the tile id it last
        /// reported as called to its screen; every read and write goes through calledToScreenLock.
        /// </summary>
        private readonly Dictionary<int, int> calledToScreenTileIds = new Dictionary<int, int>();
        private readonly object calledToScreenLock = new object();

        public TileSpillHandler(int tileId)
        {
            this.tileId = tileId;

            var spillInfoControl = new AutoEventAssignerControl("GroupAssignerSpillHelper.SpillInfo", AssignerRegularity.Group, 0);
            spillInfoControl.DisplayChanged += SpillInfoDisplayChanged;
            spillInfoCtrl = spillInfoControl;

            // Indices run from 1 up to and including MaxChannelViews, one control per possible
            // tile.
            for (int tileIndex = 1; tileIndex <= UISizes.MaxChannelViews; tileIndex++)
            {
                var fnControl = new AutoEventAssignerControl("GroupAssignerSpillHelper.TileCalledToScreen", AssignerRegularity.Group, 0, tileIndex);
                fnControl.DisplayChanged += TileCallToScreenDisplayChanged;

                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(fnControl, "TileIdCalledToScreen", AssignerRegularity.Tile, 0, tileIndex, AssignerFunctionLocation.TileClient);
            }
        }

        public void DeployAddin(IAssignerLayer layer, string layerName)
        {
            this.layer = layer;
            this.layerName = layerName;
        }

        /// <summary>
        /// With no target, the control is bound to NoFunctionId at TileRuntime, so no tile's
        /// SpillInfo stays bound.
        /// </summary>
        private void AssignSpillInfo(int? targetTileId)
        {
            if (targetTileId.HasValue)
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(spillInfoCtrl, "SpillInfo", AssignerRegularity.Location, 0, targetTileId.Value, AssignerFunctionLocation.TileClient);
            else
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(spillInfoCtrl, CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.TileRuntime);
        }

        private void TileCallToScreenDisplayChanged(object sender, ValueEventArgs e)
        {
            AssignerControl senderCtrl = sender as AssignerControl;
            IntValueEventArgs valueArgs = e as IntValueEventArgs;

            if (senderCtrl == null)
                PriroraAssert.Assert(false, $"GroupAssignerSpillHelper.TileCallToScreenDisplayChanged called but sender is invalid: {sender}");
            else if (valueArgs == null)
                PriroraAssert.Assert(false, $"GroupAssignerSpillHelper.TileCallToScreenDisplayChanged received unsupported value {e}");
            else
            {
                int calledTileId = senderCtrl.Index;
                lock (calledToScreenLock)
                {
                    //target "requests" spill
                    calledToScreenTileIds[calledTileId] = valueArgs.IntValue;
                }
            }
            // Runs even when the sender or value was rejected, re-evaluating the target from the
            // current dictionary.
            UpdateSpillTarget();
        }

        private void UpdateSpillTarget()
        {
            int? targetTileId = default(int?);
            lock (calledToScreenLock)
            {
                // If several tiles report this tile's id, the first one enumerated wins. Example:
                // entries {1→5, 3→2} with tileId 2 give target 3.
                foreach (var entry in calledToScreenTileIds)
                {
                    //source "made way for target"
                    if (entry.Value == tileId)
                    {
                        targetTileId = entry.Key;
                        break;
                    }
                }
            }

            AssignSpillInfo(targetTileId);
        }

        private void SpillInfoDisplayChanged(object sender, ValueEventArgs e) //LayerPositionValueEventArgs
        {
            LayerPositionValueEventArgs layerPositionValueEvents = e as LayerPositionValueEventArgs;
            if (layerPositionValueEvents == null)
                return;

            // Events for another layer name, or arriving before DeployAddin, are dropped; only a
            // SpillingLayer spills, at the reported LayerIndex.
            if (layerName == layerPositionValueEvents.LayerName && layer != null)
            {
                if (layer is SpillingLayer spillingLayer)
                    spillingLayer.Spill(layerPositionValueEvents.LayerIndex);
            }
        }
    }
}
