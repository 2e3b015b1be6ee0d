/*
 * Groups a GPIs list and a GPOs list under one GPIO node.
 */
using System.Collections.Generic;
using PRIRORA.EmberPlus;


namespace PRIRORA.TempestEmberPlus.GPIO
{
    public class GpioEmberPlusNode : EmberPlusNode
    {
        public GpioEmberPlusNode(ushort numGpis, ushort numGpos, ushort routingSlotGroupSize = 0) : base("GPIO")
        {
            // Both lists use offset 0 and an empty prefix, so their slot numbering starts at 1 and
            // the labels are bare number ranges.
            ChildElements = new List<EmberPlusElement>
            {
                new GpiListEmberPlusNode(numGpis, routingSlotGroupSize, 0, ""),
                new GpoListEmberPlusNode(numGpos, routingSlotGroupSize, 0, "")
            };
        }
    }
}
