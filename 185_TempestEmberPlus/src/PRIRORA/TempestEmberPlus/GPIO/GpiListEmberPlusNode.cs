/*
 * Builds the GPIs list node with numGpis children, numbered from 1, and assigns each one a routing
 * slot and a label.
 */
using System.Linq;
using PRIRORA.EmberPlus;


namespace PRIRORA.TempestEmberPlus.GPIO
{
    public class GpiListEmberPlusNode : EmberPlusNode
    {
        public GpiListEmberPlusNode(ushort numGpis, ushort routingSlotGroupSize = 0, ushort routingSlotOffset = 0, string routingSlotLabelPrefix = "") : base("GPIs")
        {
            if (routingSlotGroupSize <= 0)
            {
                // A group size of zero puts every GPI in slot routingSlotOffset + 1, with the bare
                // prefix as the label.
                ChildElements = Enumerable.Range(0, numGpis).Select(i => new GpiEmberPlusNode(i + 1, (ushort)(routingSlotOffset + 1), routingSlotLabelPrefix)).ToList();
            }
            else
            {
                ChildElements = Enumerable.Range(0, numGpis)
                    .Select(i =>
                    {
                        int index = i + 1;
                        // With a group size of 64 and an offset of 0, GPIs 1–64 get slot 1 and the
                        // label "1-64", and GPI 65 gets slot 2 and the label "65-128".
                        int group = i / routingSlotGroupSize;
                        var label = $"{routingSlotLabelPrefix}{group * routingSlotGroupSize + 1}-{group * routingSlotGroupSize + routingSlotGroupSize}";
                        return new GpiEmberPlusNode(index, (ushort)(routingSlotOffset + group + 1), label);
                    })
                    .ToList();
            }
        }
    }
}
