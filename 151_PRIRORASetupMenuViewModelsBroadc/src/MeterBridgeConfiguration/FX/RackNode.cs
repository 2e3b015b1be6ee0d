/*
 * A menu node for one effects rack, with one child SlotNode per slot of that rack and a map from
 * global slot number to that node. The constructor fills both from EffectsRackMap. The update
 * methods then route a slot's name or effect type to its node by slot number. HasValidSlotNodes
 * reports whether any slot in the rack suits a given display span.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX
{
    public class RackNode : MenuListNode
    {
        private readonly Dictionary<int, SlotNode> _slotIdToSlotNodeMap;

        private readonly int _rackNumber;

        public int RackNumber
        {
            get
            {
                return _rackNumber;
            }
        }

        public RackNode(int rackNumber) : base(CreateName(rackNumber))
        {
            // Only rack numbers valid under FixedSupported_RackNumber are accepted.
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_RackNumber, rackNumber));

            _rackNumber = rackNumber;
            _slotIdToSlotNodeMap = new Dictionary<int, SlotNode>();

            // EffectsRackMap lists this rack's global slot numbers and gives each slot's position
            // within the rack, which becomes part of the slot's default name.
            foreach (var slotNumber in EffectsRackMap.GetRackSlots(RackNumber))
            {
                int indexInRack;
                int aRackNumber;
                EffectsRackMap.GetRackAndRackElement(slotNumber, out aRackNumber, out indexInRack);

                var val = new SlotNode(indexInRack, slotNumber, this);

                // The map and the child list are filled together, so each child can also be found
                // by its slot number.
                _slotIdToSlotNodeMap[slotNumber] = val;
                AddChild(val);
            }
        }

        public bool HasValidSlotNodes(SpanDisplayItem spanDisplayItem)
        {
            return _slotIdToSlotNodeMap.Values.Any(slotNode => slotNode.HasValidEffectType(spanDisplayItem));
        }

        public void UpdateSlotName(int slotNumber, string fxName)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_MeterRackSlot, slotNumber));

            // The indexer throws for a slot number that is valid but belongs to another rack.
            // MeterBridgeController picks the rack from the slot number before calling.
            var slotNode = _slotIdToSlotNodeMap[slotNumber];
            // A null or empty name resets the node, so it falls back to its generated name.
            if (string.IsNullOrEmpty(fxName))
            {
                slotNode.ResetDisplayString();
                return;
            }

            slotNode.DisplayString = fxName;
        }

        public void UpdateSlotType(int slotNumber, EffectsRackType type)
        {
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.FixedSupported_MeterRackSlot, slotNumber));

            _slotIdToSlotNodeMap[slotNumber].EffectsRackType = type;
        }

        public SlotNode GetSlotNodeBySlotNumber(int slotNumber)
        {
            // Unlike the update methods, an unknown slot number yields null here instead of
            // throwing.
            if (_slotIdToSlotNodeMap.TryGetValue(slotNumber, out SlotNode val))
            {
                return val;
            }
            return null;
        }

        public override string ToString()
        {
            return DisplayString;
        }

        private static string CreateName(int rackNumber)
        {
            // The label is the enum member's name, a space and the number.
            return AssignerRegularity.FixedSupported_RackNumber.ToString() + " " + rackNumber.ToString();
        }
    }
}
