using System.Collections.Generic;

namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    /// <summary>
    /// The domain groups that the routing query service limits its routables to; a MEF export
    /// that the service imports when one is present (none limits nothing).
    /// </summary>
    public interface ISpecifiesGroupNames
    {
        IEnumerable<string> GroupNames { get; }
    }
}
