/*
 * A menu node for one slot of an effects rack. Its display string is the name set from outside or,
 * when that is empty, a generated name built from the slot's position in the rack and its effects
 * type. The fully qualified name puts the parent rack's display string in front. The effects type
 * also decides whether the slot can be offered for a given display span.
 */
using System.Linq;
using System.Text;
using PRIRORA.UIFramework;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.Path;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX
{
    public class SlotNode : MenuListNode
    {
        private readonly RackNode _parentRackNode;
        private readonly int _indexInRack;
        private readonly int _rackSlotRegular;
        private EffectsRackType _effectsRackType;

        private const AssignerRegularity SlotRegular = AssignerRegularity.FixedSupported_MeterRackSlot;

        public SlotNode(int indexInRack, int rackSlotRegular, RackNode parent)
            : base(string.Empty)
        {
            // The global slot number must be a valid meter rack slot; the index within the rack is
            // not checked.
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(SlotRegular, rackSlotRegular));
            _indexInRack = indexInRack;
            _parentRackNode = parent;
            _rackSlotRegular = rackSlotRegular;
        }

        public int RackSlotRegular
        {
            get
            {
                return _rackSlotRegular;
            }
        }

        public EffectsRackType EffectsRackType
        {
            get
            {
                return _effectsRackType;
            }

            set
            {
                _effectsRackType = value;
            }
        }

        public override string DisplayString
        {
            get
            {
                // A null or empty stored name falls back to CreateName, which is how
                // ResetDisplayString restores the generated label.
                if (!string.IsNullOrEmpty(base.DisplayString))
                {
                    return base.DisplayString;
                }

                return CreateName();
            }

            set
            {
                base.DisplayString = value;
            }
        }

        public string FullyQualifiedDisplayName
        {
            get
            {
                // A rack label R and a slot name S give "R, S".
                return _parentRackNode.DisplayString + ", " + DisplayString;
            }
        }

        public bool HasValidEffectType(SpanDisplayItem item)
        {
            // Both checks must pass: the type must be a valid effects rack type and must also suit
            // the span.
            return Helpers.IsValidEffectsRackType(EffectsRackType) && Helpers.HasValidEffectTypeForDisplaySpan(EffectsRackType, item);
        }

        public void ResetDisplayString()
        {
            DisplayString = string.Empty;
        }

        private string CreateName()
        {

            // For index 3 this yields "Slot 3 " followed by the full display name of the current
            // effects type.
            StringBuilder sb = new StringBuilder("Slot ");
            sb.Append(_indexInRack).Append(" ").Append(EffectsRackTypeNames.FullDisplayName(EffectsRackType));
            return sb.ToString();
        }

        public override string ToString()
        {
            return DisplayString;
        }
    }
}
