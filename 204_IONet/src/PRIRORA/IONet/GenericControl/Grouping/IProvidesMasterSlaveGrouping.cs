using System.Collections.Generic;

namespace PRIRORA.IONet.GenericControl.Grouping
{
    /// <summary>
    /// Gives a grouped component its masters and its slaves as they stand now.
    /// </summary>
    public interface IProvidesMasterSlaveGrouping
    {
        IEnumerable<IMasterSlaveGroupingComponent> Masters { get; }

        IEnumerable<IMasterSlaveGroupingComponent> Slaves { get; }

        /// <summary>Raised when the component's slaves change (039's I/O parameters family function).</summary>
        event System.EventHandler SlavesChanged;
    }
}
