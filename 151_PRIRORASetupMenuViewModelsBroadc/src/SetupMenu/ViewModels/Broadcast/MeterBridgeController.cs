/*
 * Builds one RackNode for every valid rack number at construction and keeps them by number. Slot
 * updates and lookups take a global slot number, find its rack through EffectsRackMap and pass the
 * call to that rack's node. A rack number missing from the map makes updates do nothing and
 * lookups return null. Rack names are set directly by rack number.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX;

namespace SetupMenu.ViewModels.Broadcast
{
    class MeterBridgeController
    {
        private readonly Dictionary<int, RackNode> _rackNumbersToRackNodes;

        private const AssignerRegularity RackNumberRegular = AssignerRegularity.FixedSupported_RackNumber;

        public MeterBridgeController()
        {
            _rackNumbersToRackNodes = new Dictionary<int, RackNode>();

            // Each RackNode builds its own slot nodes, so after this loop every slot of every
            // valid rack has a node.
            foreach (int rackSlotRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.FixedSupported_RackNumber))
            {
                _rackNumbersToRackNodes[rackSlotRegular] = new RackNode(rackSlotRegular);
            }
        }

        public void SetRackName(int rackNumber, string name)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(RackNumberRegular, rackNumber));
            // The indexer throws for a rack number not in the map, whereas the slot methods skip
            // such a rack.
            _rackNumbersToRackNodes[rackNumber].DisplayString = name;
        }

        public void UpdateSlotName(int slotNumber, string fxName)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_MeterRackSlot, slotNumber));
            int outputId = GetRackNumber(slotNumber);
            RackNode selectedRackNode;

            // A slot whose rack has no node is ignored rather than treated as an error.
            if (!_rackNumbersToRackNodes.TryGetValue(outputId, out selectedRackNode))
            {
                return;
            }

            PriroraAssert.Assert(selectedRackNode != null);
            selectedRackNode.UpdateSlotName(slotNumber, fxName);
        }

        public void UpdateSlotType(int slotNumber, EffectsRackType type)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_MeterRackSlot, slotNumber));
            int outputId = GetRackNumber(slotNumber);
            RackNode selectedRackNode;

            if (!_rackNumbersToRackNodes.TryGetValue(outputId, out selectedRackNode))
            {
                return;
            }

            PriroraAssert.Assert(selectedRackNode != null);
            selectedRackNode.UpdateSlotType(slotNumber, type);
        }

        public IEnumerable<RackNode> GetRackNodes()
        {
            PriroraAssert.Assert(_rackNumbersToRackNodes != null);
            // Dictionary.Values is a live view of the map, not a copy.
            return _rackNumbersToRackNodes.Values;
        }

        static private int GetRackNumber(int slotNumber)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_MeterRackSlot, slotNumber));
            int outputId, aRackNumber;
            // Only the rack number is kept; the value written to the second out variable is
            // discarded.
            EffectsRackMap.GetRackAndRackElement(slotNumber, out outputId, out aRackNumber);
            return outputId;
        }

        public SlotNode GetSlotNode(int slotNumber)
        {
            PriroraAssert.Assert(_rackNumbersToRackNodes != null);
            int outputId = GetRackNumber(slotNumber);
            RackNode canvasListNode;

            if (_rackNumbersToRackNodes.TryGetValue(outputId, out canvasListNode))
            {
                // Can still return null when the rack has no node for that slot number.
                return canvasListNode.GetSlotNodeBySlotNumber(slotNumber);
            }
            return null;
        }
    }
}
