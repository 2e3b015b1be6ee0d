/*
 * Root Ember+ node named PRIRORA, holding one GPIO tree of 256 GPIs and 256 GPOs, 64 to a routing
 * slot.
 */
using PRIRORA.EmberPlus;
using PRIRORA.TempestEmberPlus.GPIO;
using System.Collections.Generic;

namespace TempestEmberPlus
{
    class EmberPlusRootNode : EmberPlusNode
    {
        public EmberPlusRootNode() : base("PRIRORA")
        {
            ChildElements = new List<EmberPlusElement>
            {
                new GpioEmberPlusNode(numGpis: 256, numGpos: 256, routingSlotGroupSize: 64)
            };
        }
    }
}
