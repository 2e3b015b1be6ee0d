/*
 * Builds the GPOs list node with numGpos children, numbered from 1, and assigns each one a routing
 * slot and a label.
 */
using System.Linq;
using PRIRORA.EmberPlus;

namespace PRIRORA.TempestEmberPlus.GPIO
{
    public class GpoListEmberPlusNode : EmberPlusNode
    {
        public GpoListEmberPlusNode(int numGpos, int routingSlotGroupSize = 0, int routingSlotOffset = 0, string routingSlotLabelPrefix = "") : base("GPOs")
        {
            // Because these parameters are int, a negative group size also takes this branch, and
            // every GPO then shares slot routingSlotOffset + 1.
            if (routingSlotGroupSize <= 0)
            {
                ChildElements = Enumerable.Range(0, numGpos).Select(i => new GpoEmberPlusNode(i + 1, routingSlotOffset + 1, routingSlotLabelPrefix)).ToList();
            }
            else
            {
                ChildElements = Enumerable.Range(0, numGpos)
                    .Select(i =>
                    {
                        int index = i + 1;
                        // With a group size of 64, GPO 130 has i = 129, which gives group 2, slot
                        // offset + 3 and the label "129-192".
                        int group = i / routingSlotGroupSize;
                        var label = $"{routingSlotLabelPrefix}{group * routingSlotGroupSize + 1}-{group * routingSlotGroupSize + routingSlotGroupSize}";
                        return new GpoEmberPlusNode(index, routingSlotOffset + group + 1, label);
                    })
                    .ToList();
            }
        }
    }
}
