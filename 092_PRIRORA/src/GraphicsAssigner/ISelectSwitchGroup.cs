/*
 * Describes a group of select switches that has an integer id, a manager, and a method listing its
 * regulars.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{
    internal interface ISelectSwitchGroup
    {
        List<RegularAndRegularity> GetRegulars();

        int Id { get; }

        PRIRORA.GraphicsAssignerLib.SelectSwitchManager.SelectSwitchManager Manager { get; }

        List<SelectSwitch> Switches { get; }
    }
}
